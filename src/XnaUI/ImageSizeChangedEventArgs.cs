/*
 * Event data carrying one resulting texture, Text2dResult, to handlers.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace XnaUI
{
    public class ImageSizeChangedEventArgs : EventArgs
    {
        public Texture2D Text2dResult { get; set; }
    }
}
