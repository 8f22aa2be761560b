/*
 * Event data carrying one settable string, Path, to its handlers.
 */
using System;

namespace SharedClasses
{
    public class PathEventArgs : EventArgs
    {
        public string Path { get; set; }
    }
}
