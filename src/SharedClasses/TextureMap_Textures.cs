/*
 * Maps the texture tool icon image: TexturePath names the image and Map returns ten named regions,
 * several of them 225 by 225.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Textures : XnaUI.ITextureMap
    {
        public string TexturePath => "Content/MenuCompnontsIcons/Textures.png";

        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Each read builds a new dictionary. Grunge, at (1, 683) and sized 225 by 225,
                // ends at Right 226 and Bottom 908, and LensFlare starts below it at y 910.
                var w1 = new Dictionary<string, Rectangle>();
                w1.Add(@"Blender", new Rectangle(228, 481, 210, 210));
                w1.Add(@"Borders", new Rectangle(229, 1, 211, 253));
                w1.Add(@"Doddle", new Rectangle(1, 229, 225, 225));
                w1.Add(@"Frames", new Rectangle(228, 897, 188, 225));
                w1.Add(@"Gradient", new Rectangle(1, 456, 225, 225));
                w1.Add(@"Grunge", new Rectangle(1, 683, 225, 225));
                w1.Add(@"LensFlare", new Rectangle(1, 910, 225, 225));
                w1.Add(@"LightLeaks", new Rectangle(1, 1, 226, 226));
                w1.Add(@"Mask", new Rectangle(228, 256, 223, 223));
                w1.Add(@"Vignette", new Rectangle(228, 693, 195, 202));
                return w1;
            }
        }

    }
}
