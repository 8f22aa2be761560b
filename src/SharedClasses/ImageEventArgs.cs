/*
 * Event data holding one settable boolean, IsImageModified, for handlers to read.
 */
using System;

namespace SharedClasses
{
    public class ImageEventArgs : EventArgs
    {
        public bool IsImageModified { get; set; }
    }
}
