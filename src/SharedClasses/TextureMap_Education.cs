/*
 * Maps each sketch name on one atlas sheet to its source rectangle for TexturesMap.GetTexture,
 * which crops and renders that region when asked. A negative width marks a region stored sideways.
 * GetTexture uses its absolute value as the width, swaps the output dimensions and draws the
 * region turned a quarter turn.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
    public class TextureMap_Education : XnaUI.ITextureMap
    {
        public string TexturePath => @"Content/Textures/Doddles/Education/Thumb.png";

        public Dictionary<string, Rectangle> Map
        {
            get
            {
                Dictionary<string, Rectangle> map = new Dictionary<string, Rectangle>();

                // Example: (118, 88, -76, 128) crops the 76-by-128 area at (118, 88) and yields an
                // image 128 wide and 76 tall at scale 1.
                map.Add("Cat_5-01", new Rectangle(118, 88, -76, 128));
                map.Add("Cat_5-02", new Rectangle(341, 379, 71, 66));
                map.Add("Cat_5-03", new Rectangle(201, 1, 130, 93));
                map.Add("Cat_5-04", new Rectangle(333, 1, -109, 106));
                map.Add("Cat_5-05", new Rectangle(299, 109, -94, 82));
                map.Add("Cat_5-06", new Rectangle(96, 302, -86, 69));
                map.Add("Cat_5-07", new Rectangle(89, 373, 92, 59));
                map.Add("Cat_5-08", new Rectangle(1, 88, -115, 87));
                map.Add("Cat_5-09", new Rectangle(196, 96, 101, 86));
                map.Add("Cat_5-10", new Rectangle(99, 218, -89, 82));
                map.Add("Cat_5-11", new Rectangle(383, 193, -54, 108));
                map.Add("Cat_5-12", new Rectangle(196, 184, -90, 84));
                map.Add("Cat_5-13", new Rectangle(190, 270, 81, 79));
                map.Add("Cat_5-14", new Rectangle(288, 269, 67, 102));
                map.Add("Cat_5-15", new Rectangle(288, 193, -93, 74));
                // The width is positive, so at scale 1 the output is 198 by 85 with no rotation.
                map.Add("Cat_5-16", new Rectangle(1, 1, 198, 85));
                map.Add("Cat_5-17", new Rectangle(259, 373, 80, 63));
                map.Add("Cat_5-18", new Rectangle(1, 273, 93, 76));
                map.Add("Cat_5-19", new Rectangle(1, 177, -96, 94));
                map.Add("Cat_5-20", new Rectangle(184, 351, 73, 78));
                map.Add("Cat_5-21", new Rectangle(357, 303, 88, 74));
                map.Add("Cat_5-22", new Rectangle(1, 351, 86, 68));

                return map;
            }
        }
    }
}
