/*
 * Supplies the tattoo atlas path and a table of 104 numbered regions that TexturesMap.GetTexture
 * crops out of it by key. Keys are decimal strings, so an ordinal sort would put "10" before "2".
 * GetFileNames(true) sorts them through NaturalComparer, while GetFileName(int) indexes the
 * unsorted key order. The getter rebuilds the whole dictionary on each read, and TexturesMap reads
 * it once, in its constructor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
    public class TextureMap_Tattoo : XnaUI.ITextureMap
    {
        public string TexturePath => @"Content/Textures/Tattoo/Thumb.png";

        public Dictionary<string, Rectangle> Map
        {
            get
            {
                Dictionary<string, Rectangle> map = new Dictionary<string, Rectangle>();

                // Negative width: GetTexture treats the 125-by-63 area at (877, 633) as lying
                // sideways and returns an image 63 wide and 125 tall at scale 1.
                map.Add("1", new Rectangle(877, 633, -125, 63));
                map.Add("2", new Rectangle(548, 128, -125, 38));
                // Positive width, so it is drawn as stored: 121 by 125 at scale 1, or 60 by 62 at
                // scale 0.5 after truncation.
                map.Add("3", new Rectangle(128, 812, 121, 125));
                map.Add("4", new Rectangle(426, 551, 96, 125));
                map.Add("5", new Rectangle(615, 549, 83, 125));
                map.Add("6", new Rectangle(751, 402, -125, 72));
                map.Add("7", new Rectangle(739, 812, -125, 57));
                // A square region comes out the same size whether or not its width is negated, but
                // a negated one would still be turned a quarter turn.
                map.Add("8", new Rectangle(283, 1, 125, 125));
                map.Add("9", new Rectangle(741, 685, -125, 63));
                map.Add("10", new Rectangle(615, 422, 86, 125));
                map.Add("11", new Rectangle(750, 476, -125, 70));
                map.Add("12", new Rectangle(254, 684, 118, 125));
                map.Add("13", new Rectangle(739, 871, 125, 45));
                map.Add("14", new Rectangle(700, 549, 48, 125));
                map.Add("15", new Rectangle(524, 424, 89, 125));
                map.Add("16", new Rectangle(1, 686, 125, 125));
                map.Add("17", new Rectangle(750, 548, -125, 69));
                // Neither side is 125 here, and the output is 64 by 123, unrotated.
                map.Add("18", new Rectangle(878, 906, 64, 123));
                map.Add("19", new Rectangle(313, 424, -112, 125));
                map.Add("20", new Rectangle(703, 422, 45, 125));
                map.Add("21", new Rectangle(53, 558, 125, 125));
                // This is taller than the 125 that bounds many entries. GetTexture applies no size
                // limit, so this 37-by-167 region renders at its full size.
                map.Add("22", new Rectangle(1, 1, 37, 167));
                map.Add("23", new Rectangle(212, 297, 113, 125));
                map.Add("24", new Rectangle(525, 1, 97, 125));
                map.Add("25", new Rectangle(1005, 382, 33, 125));
                map.Add("26", new Rectangle(307, 939, -125, 100));
                map.Add("27", new Rectangle(524, 551, 89, 125));
                map.Add("28", new Rectangle(751, 327, 125, 73));
                map.Add("29", new Rectangle(490, 805, 90, 125));
                map.Add("30", new Rectangle(1, 430, 61, 126));
                map.Add("31", new Rectangle(675, 128, 125, 36));
                // Width -33 with X 1004 covers columns 1004 to 1036, because the absolute width is
                // applied from X and X stays the left edge.
                map.Add("32", new Rectangle(1004, 509, -33, 125));
                map.Add("33", new Rectangle(64, 430, 125, 125));
                map.Add("34", new Rectangle(585, 678, 87, 125));
                map.Add("35", new Rectangle(933, 1, 80, 125));
                map.Add("36", new Rectangle(180, 939, -125, 101));
                map.Add("37", new Rectangle(665, 168, 84, 125));
                map.Add("38", new Rectangle(1015, 1, -27, 125));
                map.Add("39", new Rectangle(1, 170, 125, 129));
                map.Add("40", new Rectangle(866, 822, -125, 49));
                map.Add("41", new Rectangle(128, 685, 124, 125));
                map.Add("42", new Rectangle(751, 166, 125, 79));
                map.Add("43", new Rectangle(1004, 636, -33, 125));
                map.Add("44", new Rectangle(373, 811, -115, 125));
                // X of 1 with width -50: once the sign is dropped the source spans x 1 to 50, and
                // the output is 102 by 50.
                map.Add("45", new Rectangle(1, 940, -50, 102));
                map.Add("46", new Rectangle(866, 873, 125, 31));
                map.Add("47", new Rectangle(576, 168, -87, 125));
                map.Add("48", new Rectangle(625, 295, -85, 125));
                map.Add("49", new Rectangle(512, 932, -78, 94));
                map.Add("50", new Rectangle(877, 564, -125, 67));
                map.Add("51", new Rectangle(374, 682, 114, 125));
                map.Add("52", new Rectangle(427, 424, 95, 125));
                map.Add("53", new Rectangle(868, 698, -125, 62));
                map.Add("54", new Rectangle(806, 1, -125, 81));
                map.Add("55", new Rectangle(53, 940, 125, 101));
                map.Add("56", new Rectangle(878, 420, -125, 71));
                map.Add("57", new Rectangle(751, 247, -125, 78));
                map.Add("58", new Rectangle(786, 918, -44, 125));
                map.Add("59", new Rectangle(480, 168, 94, 125));
                map.Add("60", new Rectangle(720, 1, -84, 125));
                map.Add("61", new Rectangle(878, 166, -52, 125));
                map.Add("62", new Rectangle(85, 301, 125, 125));
                map.Add("63", new Rectangle(582, 805, 90, 125));
                map.Add("64", new Rectangle(1011, 255, -32, 125));
                map.Add("65", new Rectangle(294, 128, -125, 40));
                map.Add("66", new Rectangle(674, 803, 63, 125));
                // The rotated output is 90 wide and 125 tall. The sign alone decides rotation, not
                // which side is longer.
                map.Add("67", new Rectangle(592, 932, -125, 90));
                map.Add("68", new Rectangle(806, 84, 125, 80));
                map.Add("69", new Rectangle(40, 131, 125, 37));
                map.Add("70", new Rectangle(410, 1, -113, 125));
                map.Add("71", new Rectangle(156, 1, -125, 127));
                map.Add("72", new Rectangle(933, 128, -80, 125));
                map.Add("73", new Rectangle(674, 676, -32, 125));
                map.Add("74", new Rectangle(750, 619, -125, 64));
                map.Add("75", new Rectangle(128, 170, 125, 125));
                map.Add("76", new Rectangle(1, 558, 50, 126));
                map.Add("77", new Rectangle(877, 493, 125, 69));
                map.Add("78", new Rectangle(370, 170, 108, 125));
                // This 30-pixel-wide region yields a 7-by-31 target at scale 0.25, since 7.5 and
                // 31.25 both truncate.
                map.Add("79", new Rectangle(719, 295, 30, 125));
                map.Add("80", new Rectangle(868, 762, -125, 58));
                map.Add("81", new Rectangle(191, 428, -120, 125));
                map.Add("82", new Rectangle(40, 1, 114, 128));
                map.Add("83", new Rectangle(536, 295, 87, 125));
                map.Add("84", new Rectangle(490, 678, 93, 125));
                map.Add("85", new Rectangle(932, 255, 77, 125));
                map.Add("86", new Rectangle(434, 938, 76, 100));
                map.Add("87", new Rectangle(327, 297, 110, 125));
                map.Add("88", new Rectangle(739, 918, -45, 125));
                map.Add("89", new Rectangle(439, 297, 95, 125));
                map.Add("90", new Rectangle(1, 813, 125, 125));
                map.Add("91", new Rectangle(167, 130, 125, 38));
                // Negative width with height 127, so the output is 127 wide by 82 tall.
                map.Add("92", new Rectangle(1, 301, -82, 127));
                map.Add("93", new Rectangle(421, 128, 125, 38));
                map.Add("94", new Rectangle(180, 557, -124, 125));
                map.Add("95", new Rectangle(1015, 128, -22, 125));
                map.Add("96", new Rectangle(624, 1, 94, 125));
                map.Add("97", new Rectangle(255, 170, 113, 125));
                map.Add("98", new Rectangle(251, 812, -120, 125));
                map.Add("99", new Rectangle(832, 918, -44, 125));
                map.Add("100", new Rectangle(878, 293, 51, 125));
                // Narrowest rotated entry: the 20-by-125 source becomes an output 125 wide and 20
                // tall.
                map.Add("101", new Rectangle(719, 676, -20, 125));
                map.Add("102", new Rectangle(306, 555, -118, 125));
                map.Add("103", new Rectangle(995, 763, 47, 125));
                // Keys run from "1" to "104" with none missing. Every decimal string in that range
                // finds a region, and any other name makes GetTexture return null.
                map.Add("104", new Rectangle(741, 750, -125, 60));

                return map;
            }
        }
    }
}
