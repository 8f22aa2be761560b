/*
 * Supplies the path and a name-to-region table for a bubble thumbnail sheet. TexturesMap reads Map
 * once and crops each region out of the loaded texture by key. The getter builds a new dictionary
 * on every read.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
    public class TextureMap_Bubbles : XnaUI.ITextureMap
    {
        public string TexturePath => @"Content/Textures/Bubbles/Thumb.png";

        public Dictionary<string, Rectangle> Map
        {
            get
            {
                Dictionary<string, Rectangle> map = new Dictionary<string, Rectangle>();

                // Every entry here is 76 tall with a positive width, so GetTexture draws none of
                // them rotated.
                map.Add("0", new Rectangle(114, 79, 104, 76));
                map.Add("1", new Rectangle(101, 157, 95, 76));
                map.Add("2", new Rectangle(1, 157, 98, 76));
                map.Add("3", new Rectangle(248, 235, 63, 76));
                map.Add("4", new Rectangle(174, 235, 72, 76));
                map.Add("5", new Rectangle(91, 235, 81, 76));
                map.Add("6", new Rectangle(198, 157, 93, 76));
                map.Add("7", new Rectangle(250, 1, 51, 76));
                map.Add("8", new Rectangle(220, 79, 89, 76));
                map.Add("9", new Rectangle(149, 1, 99, 76));
                map.Add("10", new Rectangle(1, 1, 146, 76));
                map.Add("11", new Rectangle(1, 79, 111, 76));
                map.Add("12", new Rectangle(1, 235, 88, 76));

                return map;
            }
        }
    }
}
