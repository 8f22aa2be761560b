/*
 * Event data carrying a chosen texture plus two flags, IsOpenWith and IsUpdateCallingState.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace XnaUI
{
    public class ImageSelectedEventArgs : EventArgs
    {
        public Texture2D Text2d { get; set; }
        public bool IsOpenWith { get; set; }
        public bool IsUpdateCallingState { get; set; }
    }
}
