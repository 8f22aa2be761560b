/*
 * Maps the food doodle thumbnail sheet: TexturePath gives the sheet's path and Map gives
 * twenty-one regions on it, keyed Cat_4-01 to Cat_4-21.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;


    public class TextureMap_Food : XnaUI.ITextureMap
    {
        public string TexturePath
        {
            get
            {
                return "Content/Textures/Doddles/Food/Thumb.png";
            }
        }


        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Map is rebuilt on every read, so two reads return separate dictionaries with
                // equal contents, and nothing here caches them.
                var w1 = new Dictionary<string, Rectangle>();
                // Keys carry a two-digit index, so a name built from the number 7 must be padded
                // to Cat_4-07 for the lookup to hit. Keys are compared case-sensitively by the
                // default string comparer.
                w1.Add(@"Cat_4-01", new Rectangle(255, 146, 114, 70));
                w1.Add(@"Cat_4-02", new Rectangle(257, 72, 115, 72));
                w1.Add(@"Cat_4-03", new Rectangle(67, 156, -108, 140));
                w1.Add(@"Cat_4-04", new Rectangle(1, 347, 88, 99));
                w1.Add(@"Cat_4-05", new Rectangle(91, 346, 80, 101));
                w1.Add(@"Cat_4-06", new Rectangle(1, 177, -64, 168));
                w1.Add(@"Cat_4-07", new Rectangle(255, 337, 90, 107));
                w1.Add(@"Cat_4-08", new Rectangle(347, 218, 92, 102));
                w1.Add(@"Cat_4-09", new Rectangle(177, 214, 75, 58));
                w1.Add(@"Cat_4-10", new Rectangle(177, 274, -111, 61));
                w1.Add(@"Cat_4-11", new Rectangle(173, 346, -80, 98));
                w1.Add(@"Cat_4-12", new Rectangle(137, 1, -118, 134));
                w1.Add(@"Cat_4-13", new Rectangle(347, 322, -87, 86));
                // Cat_4-14 sits at x 64, y 1 and is 71 wide and 153 tall, so it spans x 64 to 134
                // and y 1 to 153.
                w1.Add(@"Cat_4-14", new Rectangle(64, 1, 71, 153));
                w1.Add(@"Cat_4-15", new Rectangle(1, 1, 61, 174));
                w1.Add(@"Cat_4-16", new Rectangle(374, 107, -72, 88));
                w1.Add(@"Cat_4-17", new Rectangle(254, 218, -90, 51));
                w1.Add(@"Cat_4-18", new Rectangle(67, 298, 106, 46));
                w1.Add(@"Cat_4-19", new Rectangle(177, 137, 76, 75));
                w1.Add(@"Cat_4-20", new Rectangle(378, 1, 64, 104));
                w1.Add(@"Cat_4-21", new Rectangle(257, 1, 119, 69));
                return w1;
            }
        }

    }
}
