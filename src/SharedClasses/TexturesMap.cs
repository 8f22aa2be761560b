/*
 * Holds one atlas texture and a table of named regions, and on request renders one region,
 * optionally scaled, into a render target sized to fit it. A constructor takes the table and loads
 * the texture through XnaHelper. GetFileNames and GetFileName expose the names, GetTexture
 * produces images, and Unload disposes the atlas. GetTexture works through the shared
 * LoaddedEffects device and sprite batch, and leaves no render target bound when it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace SharedClasses
{
    public class TexturesMap
    {
        Texture2D Text2DMap;
        Dictionary<string, Rectangle> Map;
        /// <summary>
        /// Both key arrays are filled on first use and never refreshed, so the dictionary must not
        /// change after names are first requested.
        /// </summary>
        string[] keys;
        string[] keysSorted;
        private const float ClockwiseNinetyDegreeRotation = -MathHelper.PiOver2; // -90 degrees in radians
        string[] Keys
        {
            get
            {
                if (keys == null)
                {
                    keys = Map.Keys.ToArray();
                }

                return keys;
            }

        }
        string[] KeysSorted
        {
            get
            {
                if (keysSorted == null)
                {
                    List<string> ks = Map.Keys.ToList();

                    using (NaturalComparer comparer = new NaturalComparer())
                    {

                        ks.Sort(comparer);
                        keysSorted = ks.ToArray();
                    }

                }

                return keysSorted;
            }

        }

        public TexturesMap(XnaUI.ITextureMap iTextureMap)
        {
            // Map is read only once here, because the map classes build a new dictionary on every
            // read.
            Map = iTextureMap.Map;
            XnaHelper.LoadTexture(out Text2DMap, iTextureMap.TexturePath, true, false, false, false, true, false);
        }
        public TexturesMap(string texturePath, Dictionary<string, Rectangle> map)
        {
            Map = map;
            XnaHelper.LoadTexture(out Text2DMap, texturePath, true, false, false, false, true, false);
        }
        /// <param name="sort">SLOW</param>
        public string[] GetFileNames(bool sort = false)
        {
            if (sort == true)
            {
                return KeysSorted;
            }
            else
            {
                return Keys;
            }
        }
        /// <summary>
        /// Indexes the unsorted Keys, so an index taken from the sorted list can name a different
        /// entry. An index out of range throws IndexOutOfRangeException.
        /// </summary>
        public string GetFileName(int index)
        {
            return Keys[index];
        }
        public void GetTexture(out Texture2D text2DMap, string fileName, float scale = 1)
        {
            // An unknown name gives null without touching the device.
            if (Map.ContainsKey(fileName) == false)
            {
                text2DMap = null;
                return;
            }
            var img = Map[fileName];


            float rotation = 0;
            //because originally tattoos and trt imgs were exported from blender, bu process, but then imported with rotation in drawing
            bool isRotated = false;
            // The width is made positive so that img is a valid source rectangle, and the target's
            // sides are swapped below.
            if (img.Width < 0)
            {
                isRotated = true;
                rotation = ClockwiseNinetyDegreeRotation;
                img.Width = Math.Abs(img.Width);
            }
            text2DMap = XnaHelper.CreateRenderTarget(
                LoaddedEffects.GraphicsDevice,

                isRotated ? (int)((float)img.Height * scale) : (int)((float)img.Width * scale),
                isRotated ? (int)((float)img.Width * scale) : (int)((float)img.Height * scale)
                );


            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
            LoaddedEffects.GraphicsDevice.SetRenderTarget((RenderTarget2D)text2DMap);
            LoaddedEffects.GraphicsDevice.Clear(XnaColor.Transparent);

            LoaddedEffects.SBatch.Begin(SpriteSortMode.Immediate, PlatformSpec.BlendState);

            // The region rotates about its own centre, which is drawn at the target's centre, so a
            // turned region stays inside the swapped target.
            Vector2 origin = new Vector2((float)img.Width * 0.5f, (float)img.Height * 0.5f);

            LoaddedEffects.SBatch.Draw(Text2DMap,
                new Vector2((float)text2DMap.Width * 0.5f, (float)text2DMap.Height * 0.5f),
                img,//sourceRectangle
                XnaColor.White, rotation, origin, scale,
                SpriteEffects.None, 0f);

            LoaddedEffects.SBatch.End();

            LoaddedEffects.GraphicsDevice.SetRenderTarget(null);
        }
        /// <summary>
        /// After this, Text2DMap is null, so GetTexture must not draw again and a second Unload
        /// would throw NullReferenceException.
        /// </summary>
        public void Unload()
        {
            Text2DMap.Dispose();
            Text2DMap = null;
        }
    }
}
