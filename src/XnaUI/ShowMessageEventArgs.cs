/*
 * Event data holding a settable title, message and float Duralation.
 */
using System;

namespace XnaUI
{
    public class ShowMessageEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public float Duralation { get; set; }
    }
}
