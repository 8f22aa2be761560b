/*
 * Event data carrying a color both as an Rgb byte array and as an HsbColor float array.
 */
using System;

namespace XnaUI
{
    public class ColorSelectedEventArgs : EventArgs
    {
        public byte[] Rgb { get; set; }
        public float[] HsbColor { get; set; }
    }
}
