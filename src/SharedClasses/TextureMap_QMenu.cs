/*
 * Maps a single image that holds the small quick-menu icons, and Map returns sixty named regions
 * on it. Each name here also appears in exactly one of the Beauty, Color, Paint, Textures or Tools
 * maps. There the same name selects a larger region on that map's own image, so one key can look
 * up an icon in both its small and large form.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_QMenu : XnaUI.ITextureMap
    {
        public string TexturePath => "Content/MenuCompnontsIcons/QMenu.png";

        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Sixty keys are added, and Add throws ArgumentException on a repeat, so a new
                // quick-menu entry needs a name not already listed. The whole dictionary is
                // rebuilt on each read.
                var w1 = new Dictionary<string, Rectangle>();
                // A Rectangle is x, y, width and height, with Right and Bottom one past the last
                // pixel. So Blender covers x 125 to 184 and y 234 to 293, with Right 185 and
                // Bottom 294.
                w1.Add(@"Blender", new Rectangle(125, 234, 60, 60));
                w1.Add(@"Body", new Rectangle(125, 162, 60, 70));
                w1.Add(@"BodyCurves", new Rectangle(1, 282, -64, 76));
                w1.Add(@"Bokeh", new Rectangle(125, 296, 60, 60));
                w1.Add(@"Borders", new Rectangle(125, 88, 60, 72));
                // Keys match the category map names letter for letter, so a key taken from the
                // Color map, such as BrightnessContrast, finds its entry here unchanged.
                w1.Add(@"BrightnessContrast", new Rectangle(1, 866, 60, 60));
                w1.Add(@"Bubble", new Rectangle(63, 365, 60, 60));
                w1.Add(@"Captions", new Rectangle(1, 360, 60, 62));
                w1.Add(@"ChannelMixer", new Rectangle(185, 714, 60, 48));
                w1.Add(@"Clone", new Rectangle(125, 779, -52, 60));
                w1.Add(@"ColorSplash", new Rectangle(63, 1, 60, 88));
                w1.Add(@"Confeti", new Rectangle(179, 807, 54, 54));
                w1.Add(@"Crop", new Rectangle(63, 427, 60, 60));
                w1.Add(@"Dandelion", new Rectangle(187, 226, 60, 65));
                w1.Add(@"Defocus", new Rectangle(63, 489, 60, 60));
                w1.Add(@"Detail", new Rectangle(1, 488, 60, 61));
                w1.Add(@"Doddle", new Rectangle(63, 551, 60, 60));
                w1.Add(@"DodgeBurn", new Rectangle(1, 100, 60, 90));
                w1.Add(@"Filters", new Rectangle(125, 841, -52, 60));
                w1.Add(@"Flares", new Rectangle(63, 613, 60, 60));
                w1.Add(@"Fluid", new Rectangle(1, 551, 60, 61));
                w1.Add(@"Frames", new Rectangle(187, 152, 60, 72));
                w1.Add(@"FunnyBrushes", new Rectangle(63, 923, 60, 41));
                w1.Add(@"GlowLine", new Rectangle(187, 543, 60, 57));
                w1.Add(@"Gradient", new Rectangle(63, 675, 60, 60));
                w1.Add(@"Grunge", new Rectangle(63, 737, 60, 60));
                // Heights vary even where the width is 60, as with Hdr at 41 tall and DodgeBurn at
                // 90, so code laying these regions out cannot assume they are square.
                w1.Add(@"Hdr", new Rectangle(182, 764, 60, 41));
                w1.Add(@"HighLightShadows", new Rectangle(63, 799, 60, 60));
                w1.Add(@"Hue", new Rectangle(125, 603, 60, 54));
                w1.Add(@"Kaleidoscope", new Rectangle(1, 614, 60, 61));
                w1.Add(@"LensFlare", new Rectangle(63, 861, 60, 60));
                w1.Add(@"Levels", new Rectangle(125, 358, 60, 60));
                w1.Add(@"Lighting", new Rectangle(187, 1, 60, 74));
                w1.Add(@"LightLeaks", new Rectangle(187, 358, 60, 60));
                w1.Add(@"MakeUp", new Rectangle(63, 91, 60, 85));
                w1.Add(@"Mask", new Rectangle(125, 420, 60, 60));
                w1.Add(@"Money", new Rectangle(125, 659, 58, 57));
                w1.Add(@"Mozaic", new Rectangle(187, 420, 60, 60));
                w1.Add(@"Paint", new Rectangle(125, 1, 60, 85));
                w1.Add(@"Perspective", new Rectangle(179, 863, 60, 48));
                w1.Add(@"Petals", new Rectangle(67, 249, 56, 52));
                w1.Add(@"PolarCoord", new Rectangle(1, 424, 60, 62));
                // RedEye is the shortest region in this map at 33 pixels tall, spanning y 928 to
                // 960.
                w1.Add(@"RedEye", new Rectangle(1, 928, 60, 33));
                w1.Add(@"ReShape", new Rectangle(125, 544, 60, 57));
                w1.Add(@"Rotate", new Rectangle(67, 303, -55, 60));
                w1.Add(@"SeaGull", new Rectangle(187, 602, 60, 57));
                w1.Add(@"Shapes", new Rectangle(125, 718, 55, 59));
                w1.Add(@"Sharpen", new Rectangle(1, 677, 60, 61));
                w1.Add(@"Signature", new Rectangle(1, 740, 60, 61));
                w1.Add(@"Smooth", new Rectangle(1, 192, 60, 88));
                w1.Add(@"SquareFit", new Rectangle(125, 482, 60, 60));
                w1.Add(@"Straighten", new Rectangle(125, 903, -49, 60));
                w1.Add(@"Stretch", new Rectangle(1, 803, 60, 61));
                w1.Add(@"Tattoo", new Rectangle(1, 1, 60, 97));
                w1.Add(@"Text", new Rectangle(187, 77, 60, 73));
                w1.Add(@"TextonPath", new Rectangle(176, 913, 60, 46));
                w1.Add(@"Vibrance", new Rectangle(187, 482, 60, 59));
                w1.Add(@"Vignette", new Rectangle(187, 293, 60, 63));
                w1.Add(@"Weather", new Rectangle(185, 661, 60, 51));
                // Keys are listed alphabetically, ignoring case, but Dictionary lookups do not
                // depend on that order.
                w1.Add(@"Whiten", new Rectangle(63, 178, 60, 69));
                return w1;
            }
        }

    }
}
