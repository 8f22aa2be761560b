/*
 * Maps the vacation doodle thumbnail sheet: TexturePath gives its path and Map gives twenty-nine
 * regions on it, keyed Cat_3-01 to Cat_3-29.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;
    

    public class TextureMap_Vacation : XnaUI.ITextureMap
    {
        public string TexturePath
        {
            get
            {
                return "Content/Textures/Doddles/Vacation/Thumb.png";
            }
        }


        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Every read of Map allocates a new dictionary and repeats the twenty-nine
                // insertions, and the caller owns the result.
                var w1 = new Dictionary<string, Rectangle>();
                // Rectangle takes x, y, width and height, so Cat_3-01 spans x 293 to 417 and y 111
                // to 190, with Right 418 and Bottom 191.
                w1.Add(@"Cat_3-01", new Rectangle(293,111,125,80));
                w1.Add(@"Cat_3-02", new Rectangle(121,266,111,68));
                w1.Add(@"Cat_3-03", new Rectangle(129,152,118,112));
                w1.Add(@"Cat_3-04", new Rectangle(1,111,-126,111));
                w1.Add(@"Cat_3-05", new Rectangle(1,329,110,63));
                w1.Add(@"Cat_3-06", new Rectangle(443,337,-95,85));
                w1.Add(@"Cat_3-07", new Rectangle(161,81,130,69));
                w1.Add(@"Cat_3-08", new Rectangle(234,268,-109,91));
                w1.Add(@"Cat_3-09", new Rectangle(289,441,-75,100));
                w1.Add(@"Cat_3-10", new Rectangle(113,336,107,103));
                w1.Add(@"Cat_3-11", new Rectangle(443,241,-99,94));
                w1.Add(@"Cat_3-12", new Rectangle(1,394,107,95));
                w1.Add(@"Cat_3-13", new Rectangle(315,1,-141,108));
                w1.Add(@"Cat_3-14", new Rectangle(420,182,-124,57));
                // Cat_3-15 sits at the top-left corner and is the widest region here at 158
                // pixels, covering x 1 to 158 and y 1 to 108.
                w1.Add(@"Cat_3-15", new Rectangle(1,1,158,108));
                w1.Add(@"Cat_3-16", new Rectangle(110,441,77,103));
                w1.Add(@"Cat_3-17", new Rectangle(249,193,-113,73));
                w1.Add(@"Cat_3-18", new Rectangle(189,441,-98,102));
                w1.Add(@"Cat_3-19", new Rectangle(458,1,-87,91));
                w1.Add(@"Cat_3-20", new Rectangle(364,193,-52,97));
                w1.Add(@"Cat_3-21", new Rectangle(451,424,-92,83));
                w1.Add(@"Cat_3-22", new Rectangle(345,292,-96,59));
                w1.Add(@"Cat_3-23", new Rectangle(458,94,-87,86));
                w1.Add(@"Cat_3-24", new Rectangle(222,361,77,78));
                w1.Add(@"Cat_3-25", new Rectangle(1,224,118,103));
                w1.Add(@"Cat_3-26", new Rectangle(1,491,-100,43));
                w1.Add(@"Cat_3-27", new Rectangle(301,361,-107,72));
                w1.Add(@"Cat_3-28", new Rectangle(161,1,-152,78));
                w1.Add(@"Cat_3-29", new Rectangle(366,435,83,93));
                // Keys run from 01 to 29 with a two-digit suffix and no gaps, so a caller that
                // formats each index from 1 to 29 as two digits finds every entry.
                return w1;
            }
        }

    }
}
