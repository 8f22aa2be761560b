/*
 * Event data with one settable boolean, IsForceExit, for handlers to read.
 */
using System;

namespace SharedClasses
{
    public class SystemBackKeyPressed : EventArgs
    {
        public bool IsForceExit { get; set; }
    }
}
