/*
 * Maps the tool icon image: TexturePath names the image and Map returns thirteen named regions on
 * it.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Tools : XnaUI.ITextureMap
    {
        public string TexturePath
        {
            get
            {
                return "Content/MenuCompnontsIcons/Tools.png";
            }
        }


        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // A new dictionary is filled on every read, and Add throws ArgumentException if
                // any key repeats, so the names here must stay unique.
                var w1 = new Dictionary<string, Rectangle>();
                w1.Add(@"Captions", new Rectangle(228, 1, 197, 201));
                w1.Add(@"Crop", new Rectangle(1, 228, 210, 211));
                w1.Add(@"Fluid", new Rectangle(1, 650, 202, 204));
                w1.Add(@"Kaleidoscope", new Rectangle(228, 204, 194, 196));
                w1.Add(@"Mozaic", new Rectangle(1, 856, 202, 202));
                // Perspective starts at y 1101 and is 179 tall, so its Bottom is 1280, the largest
                // Bottom in this map. The image must be at least that tall for the region to fit.
                w1.Add(@"Perspective", new Rectangle(199, 1101, 225, 179));
                w1.Add(@"PolarCoord", new Rectangle(1, 441, 201, 207));
                w1.Add(@"Rotate", new Rectangle(213, 402, 201, 185));
                w1.Add(@"SquareFit", new Rectangle(1, 1, 225, 225));
                w1.Add(@"Straighten", new Rectangle(205, 760, 221, 178));
                w1.Add(@"Stretch", new Rectangle(1, 1060, 196, 199));
                w1.Add(@"Text", new Rectangle(205, 940, 133, 159));
                w1.Add(@"TextonPath", new Rectangle(205, 589, 222, 169));
                return w1;
            }
        }

    }
}
