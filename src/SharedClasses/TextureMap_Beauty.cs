/*
 * Pairs one image path with a table of named pixel regions inside that image, one region per
 * beauty tool icon. A caller reads TexturePath to find the image and Map to pick a region by name.
 */
namespace SharedClasses
{
    using Microsoft.Xna.Framework;
    using System.Collections.Generic;

    public class TextureMap_Beauty : XnaUI.ITextureMap
    {
        public string TexturePath => "Content/MenuCompnontsIcons/Beauty.png";

        public  Dictionary<string, Rectangle> Map
        {
            get
            {
                // Each read of Map builds and fills a new dictionary, so changes a caller makes to
                // the result never reach the next read.
                var w1 = new Dictionary<string, Rectangle>();
                w1.Add(@"Body", new Rectangle(413, 207, 179, 209));
                w1.Add(@"BodyCurves", new Rectangle(1, 1, 228, 193));
                w1.Add(@"Clone", new Rectangle(1, 196, 225, 191));
                w1.Add(@"Defocus", new Rectangle(646, 1, 197, 197));
                w1.Add(@"Detail", new Rectangle(443, 1, 201, 204));
                w1.Add(@"DodgeBurn", new Rectangle(749, 218, 137, 204));
                w1.Add(@"MakeUp", new Rectangle(845, 1, 153, 215));
                w1.Add(@"ReShape", new Rectangle(231, 1, 210, 197));
                w1.Add(@"Smooth", new Rectangle(594, 207, 153, 224));
                w1.Add(@"Tattoo", new Rectangle(888, 218, 126, 203));
                w1.Add(@"Whiten", new Rectangle(228, 200, 183, 207));
                return w1;
            }
        }
    }
}
