/*
 * Event data for a crop: the resulting texture, the crop rectangle, and the sizes before and
 * after.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SharedClasses;

namespace XnaUI
{
    public class ImageCroppedEventArgs : EventArgs
    {
        public Texture2D Text2dResult { get; set; }
        public Rectanglef CropRect { get; set; }
        public Sizef OldSize { get; set; }
        public Sizef NewSize { get; set; }
    }
}
