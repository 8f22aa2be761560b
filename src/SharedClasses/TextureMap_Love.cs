/*
 * Maps the love doodle thumbnail sheet: TexturePath gives the sheet's path and Map gives
 * thirty-six named regions on it, keyed Cat_2-01 to Cat_2-36.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Love : XnaUI.ITextureMap
    {
        public string TexturePath
        {
            get
            {
                // The path is relative, so the file it finds depends on whatever base directory
                // the loading code resolves it against.
                return "Content/Textures/Doddles/Love/Thumb.png";
            }
        }


        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // A fresh dictionary is built on each read of Map, so a caller that changes it
                // changes only its own copy.
                var w1 = new Dictionary<string, Rectangle>();
                // Rectangle arguments are x, y, width and height. Cat_2-01 starts at (91, 89) and
                // is 128 by 30, so its Right is 219 and its Bottom is 119.
                w1.Add(@"Cat_2-01", new Rectangle(91,89,128,30));
                w1.Add(@"Cat_2-02", new Rectangle(1,378,99,68));
                w1.Add(@"Cat_2-03", new Rectangle(1,225,110,74));
                w1.Add(@"Cat_2-04", new Rectangle(219,1,141,65));
                w1.Add(@"Cat_2-05", new Rectangle(185,392,70,66));
                w1.Add(@"Cat_2-06", new Rectangle(1,448,82,60));
                w1.Add(@"Cat_2-07", new Rectangle(221,68,106,83));
                w1.Add(@"Cat_2-08", new Rectangle(362,157,68,82));
                w1.Add(@"Cat_2-09", new Rectangle(293,153,67,77));
                w1.Add(@"Cat_2-10", new Rectangle(414,382,97,71));
                w1.Add(@"Cat_2-11", new Rectangle(341,323,71,75));
                w1.Add(@"Cat_2-12", new Rectangle(1,135,129,88));
                w1.Add(@"Cat_2-13", new Rectangle(91,1,126,86));
                w1.Add(@"Cat_2-14", new Rectangle(434,1,75,113));
                w1.Add(@"Cat_2-15", new Rectangle(401,455,86,39));
                w1.Add(@"Cat_2-16", new Rectangle(102,389,81,63));
                w1.Add(@"Cat_2-17", new Rectangle(201,315,70,75));
                w1.Add(@"Cat_2-18", new Rectangle(113,234,86,85));
                w1.Add(@"Cat_2-19", new Rectangle(257,392,72,64));
                w1.Add(@"Cat_2-20", new Rectangle(132,121,67,111));
                w1.Add(@"Cat_2-21", new Rectangle(1,301,104,75));
                // Cat_2-22 sits at the sheet's top-left corner, spanning x 1 to 88 and y 1 to 132.
                // No region listed here starts at x 0 or y 0.
                w1.Add(@"Cat_2-22", new Rectangle(1,1,88,132));
                w1.Add(@"Cat_2-23", new Rectangle(434,116,79,104));
                w1.Add(@"Cat_2-24", new Rectangle(331,400,68,66));
                w1.Add(@"Cat_2-25", new Rectangle(293,468,93,33));
                w1.Add(@"Cat_2-26", new Rectangle(293,232,63,69));
                w1.Add(@"Cat_2-27", new Rectangle(172,460,119,28));
                w1.Add(@"Cat_2-28", new Rectangle(429,310,82,70));
                w1.Add(@"Cat_2-29", new Rectangle(290,303,49,81));
                w1.Add(@"Cat_2-30", new Rectangle(432,222,71,86));
                w1.Add(@"Cat_2-31", new Rectangle(362,1,70,154));
                w1.Add(@"Cat_2-32", new Rectangle(201,153,90,88));
                w1.Add(@"Cat_2-33", new Rectangle(107,321,91,66));
                w1.Add(@"Cat_2-34", new Rectangle(85,454,85,48));
                w1.Add(@"Cat_2-35", new Rectangle(358,241,69,80));
                // A further icon needs a new unique key here, because reusing an existing key
                // makes Add throw ArgumentException on every read.
                w1.Add(@"Cat_2-36", new Rectangle(201,243,87,70));
                return w1;
            }
        }

    }
}
