/*
 * Maps the paint tool icon image: TexturePath names the image and Map returns fourteen named
 * regions on it.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Paint : XnaUI.ITextureMap
    {
        public string TexturePath
        {
            get
            {
                return "Content/MenuCompnontsIcons/Paint.png";
            }
        }


        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Map is rebuilt on each read, and Add rejects duplicate keys. A repeated name
                // would therefore make every read throw, rather than keep the later rectangle.
                var w1 = new Dictionary<string, Rectangle>();
                w1.Add(@"Bokeh", new Rectangle(483, 408, 225, 225));
                w1.Add(@"Bubble", new Rectangle(260, 393, 221, 224));
                w1.Add(@"Confeti", new Rectangle(1, 141, 194, 192));
                w1.Add(@"Dandelion", new Rectangle(606, 193, 198, 213));
                w1.Add(@"Flares", new Rectangle(197, 185, 199, 200));
                w1.Add(@"FunnyBrushes", new Rectangle(1, 1, 205, 138));
                w1.Add(@"GlowLine", new Rectangle(208, 1, 185, 175));
                w1.Add(@"Money", new Rectangle(398, 189, 206, 202));
                w1.Add(@"Paint", new Rectangle(395, 1, 130, 182));
                w1.Add(@"Petals", new Rectangle(527, 1, 199, 186));
                w1.Add(@"SeaGull", new Rectangle(728, 1, 203, 190));
                w1.Add(@"Shapes", new Rectangle(806, 193, 198, 214));
                // Signature, at (710, 409) and sized 278 by 281, has the largest box in this map.
                // Its Right is 988 and its Bottom is 690, so the image must reach at least that
                // far.
                w1.Add(@"Signature", new Rectangle(710, 409, 278, 281));
                w1.Add(@"Weather", new Rectangle(1, 387, 257, 216));
                return w1;
            }
        }

    }
}
