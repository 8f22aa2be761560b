/*
 * Maps the five option-icon names on one menu sheet to their regions for TexturesMap. A repeated
 * key would make Add throw when Map is read.
 */
using System.Collections.Generic;
using SharedClasses;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
    public class TextureMap_UseAs : XnaUI.ITextureMap
    {
        public string TexturePath => @"Content/MenuCompnontsIcons/UseAs.png";

        public Dictionary<string, Rectangle> Map
        {
            get
            {
                Dictionary<string, Rectangle> map = new Dictionary<string, Rectangle>();

                map.Add("Blender", new Rectangle(620, 1, 210, 210));
                map.Add("Doddle", new Rectangle(1, 1, 225, 225));
                // This is the only negated width here, so only this icon renders rotated, as 213
                // wide by 165 tall.
                map.Add("MainImage", new Rectangle(453, 1, -165, 213));
                map.Add("Mask", new Rectangle(228, 1, 223, 223));
                map.Add("Tattoo", new Rectangle(832, 1, 126, 203));

                return map;
            }
        }
    }
}
