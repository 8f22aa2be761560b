/*
 * Maps the party doodle thumbnail sheet: TexturePath gives its path and Map gives thirty regions
 * on it, keyed Cat_1-01 to Cat_1-30.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Party : XnaUI.ITextureMap
    {
        public string TexturePath
        {
            get
            {
                return "Content/Textures/Doddles/Party/Thumb.png";
            }
        }


        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Each read of Map allocates a new dictionary and re-adds all thirty entries, so
                // reading Map inside a loop repeats all thirty insertions every time.
                var w1 = new Dictionary<string, Rectangle>();
                // Keys are case-sensitive under the default string comparer, so a lookup for
                // cat_1-01 misses this entry.
                w1.Add(@"Cat_1-01", new Rectangle(401,1,-122,79));
                w1.Add(@"Cat_1-02", new Rectangle(368,97,69,117));
                // Cat_1-03, at (1, 1) and sized 132 by 131, covers x 1 to 132 and y 1 to 131. Its
                // Right edge is 133, and Cat_1-11 starts two pixels further right, at x 135.
                w1.Add(@"Cat_1-03", new Rectangle(1,1,132,131));
                w1.Add(@"Cat_1-04", new Rectangle(425,465,-91,51));
                w1.Add(@"Cat_1-05", new Rectangle(425,366,64,97));
                w1.Add(@"Cat_1-06", new Rectangle(1,428,70,95));
                w1.Add(@"Cat_1-07", new Rectangle(393,368,30,99));
                w1.Add(@"Cat_1-08", new Rectangle(95,378,68,103));
                w1.Add(@"Cat_1-09", new Rectangle(95,256,72,120));
                w1.Add(@"Cat_1-10", new Rectangle(165,382,-61,99));
                w1.Add(@"Cat_1-11", new Rectangle(135,1,140,81));
                w1.Add(@"Cat_1-12", new Rectangle(277,1,-122,94));
                w1.Add(@"Cat_1-13", new Rectangle(1,301,92,125));
                w1.Add(@"Cat_1-14", new Rectangle(185,137,87,107));
                w1.Add(@"Cat_1-15", new Rectangle(274,206,92,56));
                w1.Add(@"Cat_1-16", new Rectangle(223,264,68,110));
                w1.Add(@"Cat_1-17", new Rectangle(228,376,57,114));
                w1.Add(@"Cat_1-18", new Rectangle(1,134,90,165));
                w1.Add(@"Cat_1-19", new Rectangle(293,264,71,102));
                w1.Add(@"Cat_1-20", new Rectangle(135,84,135,51));
                w1.Add(@"Cat_1-21", new Rectangle(274,97,92,107));
                w1.Add(@"Cat_1-22", new Rectangle(93,137,90,117));
                w1.Add(@"Cat_1-23", new Rectangle(287,376,52,118));
                w1.Add(@"Cat_1-24", new Rectangle(366,264,57,102));
                w1.Add(@"Cat_1-25", new Rectangle(425,286,90,78));
                w1.Add(@"Cat_1-26", new Rectangle(169,256,52,124));
                w1.Add(@"Cat_1-27", new Rectangle(341,368,50,108));
                w1.Add(@"Cat_1-28", new Rectangle(73,483,-90,34));
                w1.Add(@"Cat_1-29", new Rectangle(439,82,-81,103));
                w1.Add(@"Cat_1-30", new Rectangle(439,187,79,97));


                // The returned dictionary belongs to the caller, since nothing here keeps a
                // reference to it; later reads are unaffected by edits to it.
                return w1;
            }
        }

    }
}
