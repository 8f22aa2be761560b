/*
 * Supplies a second sketch atlas in the same form as the other map classes: a texture path plus a
 * fresh dictionary from sketch name to the pixel region TexturesMap crops. Each read of Map
 * allocates and fills every entry again, and a repeated key would make Add throw ArgumentException
 * on that read. Entries with a negative width come out rotated, with width and height exchanged in
 * the output.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
    public class TextureMap_Halftone : XnaUI.ITextureMap
    {
        public string TexturePath => @"Content/Textures/Doddles/Halftone/Thumb.png";

        public Dictionary<string, Rectangle> Map
        {
            get
            {
                Dictionary<string, Rectangle> map = new Dictionary<string, Rectangle>();

                // Rotated: the source is the 50-by-97 area starting at (133, 400), rendered 97
                // wide and 50 tall.
                map.Add("Cat_6-01", new Rectangle(133, 400, -50, 97));
                map.Add("Cat_6-02", new Rectangle(1, 418, 120, 67));
                map.Add("Cat_6-03", new Rectangle(149, 137, -37, 129));
                map.Add("Cat_6-04", new Rectangle(188, 162, 136, 57));
                map.Add("Cat_6-05", new Rectangle(453, 446, -89, 114));
                // At scale 0.5 this 173-by-51 region gives an 86-by-25 target, because each scaled
                // side is truncated to an int.
                map.Add("Cat_6-06", new Rectangle(375, 1, 173, 51));
                map.Add("Cat_6-07", new Rectangle(281, 562, 113, 97));
                map.Add("Cat_6-08", new Rectangle(1, 487, 117, 67));
                map.Add("Cat_6-09", new Rectangle(385, 457, 64, 87));
                map.Add("Cat_6-10", new Rectangle(239, 482, 95, 64));
                map.Add("Cat_6-11", new Rectangle(1, 556, 104, 103));
                // With width -38 the drawing origin becomes (19, 77), the centre of the 38-by-154
                // source, so the quarter turn keeps it centred in the 154-by-38 target.
                map.Add("Cat_6-12", new Rectangle(509, 96, -38, 154));
                map.Add("Cat_6-13", new Rectangle(186, 340, 130, 40));
                map.Add("Cat_6-14", new Rectangle(120, 499, 117, 47));
                map.Add("Cat_6-15", new Rectangle(336, 385, 115, 70));
                map.Add("Cat_6-16", new Rectangle(326, 194, 135, 43));
                map.Add("Cat_6-17", new Rectangle(396, 562, 84, 89));
                map.Add("Cat_6-18", new Rectangle(544, 457, 106, 81));
                map.Add("Cat_6-19", new Rectangle(549, 338, 107, 117));
                map.Add("Cat_6-20", new Rectangle(188, 221, 134, 47));
                map.Add("Cat_6-21", new Rectangle(549, 148, 110, 41));
                map.Add("Cat_6-22", new Rectangle(1, 276, 131, 41));
                map.Add("Cat_6-23", new Rectangle(180, 548, -99, 111));
                map.Add("Cat_6-24", new Rectangle(107, 556, -71, 103));
                map.Add("Cat_6-25", new Rectangle(1, 1, 185, 134));
                map.Add("Cat_6-26", new Rectangle(463, 194, -44, 126));
                map.Add("Cat_6-27", new Rectangle(482, 612, 104, 46));
                map.Add("Cat_6-28", new Rectangle(1, 137, 146, 52));
                map.Add("Cat_6-29", new Rectangle(318, 341, 126, 42));
                map.Add("Cat_6-30", new Rectangle(188, 1, 185, 54));
                map.Add("Cat_6-31", new Rectangle(186, 270, 133, 68));
                map.Add("Cat_6-32", new Rectangle(186, 382, 121, 98));
                map.Add("Cat_6-33", new Rectangle(1, 319, 130, 97));
                // This entry and Cat_6-38 share the size -109 by 145 but start at different
                // points, so they crop different pixels even though both outputs are 145 by 109.
                map.Add("Cat_6-34", new Rectangle(550, 1, -109, 145));
                map.Add("Cat_6-35", new Rectangle(321, 282, 130, 57));
                map.Add("Cat_6-36", new Rectangle(188, 57, 160, 57));
                map.Add("Cat_6-37", new Rectangle(324, 239, 134, 41));
                map.Add("Cat_6-38", new Rectangle(549, 191, -109, 145));
                map.Add("Cat_6-39", new Rectangle(336, 457, -47, 101));
                map.Add("Cat_6-40", new Rectangle(350, 96, 157, 96));
                map.Add("Cat_6-41", new Rectangle(453, 322, -94, 122));
                map.Add("Cat_6-42", new Rectangle(142, 268, -42, 130));
                map.Add("Cat_6-43", new Rectangle(375, 54, 166, 40));
                map.Add("Cat_6-44", new Rectangle(188, 116, 148, 44));
                map.Add("Cat_6-45", new Rectangle(544, 540, 105, 70));
                // GetFileName indexes Map.Keys, not the numeric suffix, so a name's position comes
                // from the dictionary's key order and not from its label.
                map.Add("Cat_6-46", new Rectangle(1, 191, 139, 83));

                return map;
            }
        }
    }
}
