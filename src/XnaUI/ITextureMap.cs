/*
 * Contract pairing a texture path with named source rectangles keyed by string.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace XnaUI
{
    public interface ITextureMap
    {
        string TexturePath { get; }

        Dictionary<string, Rectangle> Map { get; }
    }
}
