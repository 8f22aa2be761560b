/*
 * Works the same way for the color tool icons: TexturePath names the image and Map returns the
 * twelve named regions cut from it.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Color : XnaUI.ITextureMap
    {
        public string TexturePath => "Content/MenuCompnontsIcons/Color.png";

        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Add throws ArgumentException on a repeated key, so every name here must be
                // unique or every read of Map fails.
                var w1 = new Dictionary<string, Rectangle>();
                w1.Add(@"BrightnessContrast", new Rectangle(687, 1, 209, 208));
                w1.Add(@"ChannelMixer", new Rectangle(310, 242, 241, 193));
                w1.Add(@"ColorSplash", new Rectangle(974, 208, 153, 224));
                w1.Add(@"Filters", new Rectangle(1102, 1, 190, 163));
                w1.Add(@"Hdr", new Rectangle(1, 247, 307, 209));
                w1.Add(@"HighLightShadows", new Rectangle(553, 211, 209, 209));
                // Rectangle takes x, y, width and height, so Hue covers x 1 to 271 and y 1 to 244.
                // Its Right is 272 and its Bottom is 245, each one past the last pixel.
                w1.Add(@"Hue", new Rectangle(1, 1, 271, 244));
                w1.Add(@"Levels", new Rectangle(764, 211, 208, 208));
                w1.Add(@"Lighting", new Rectangle(274, 1, 195, 239));
                w1.Add(@"RedEye", new Rectangle(1129, 166, 204, 113));
                w1.Add(@"Sharpen", new Rectangle(898, 1, 202, 205));
                w1.Add(@"Vibrance", new Rectangle(471, 1, 214, 208));
                return w1;
            }
        }


    }
}
