/*
 * Event data with three settable integers: Index, LastIndex and Tag.
 */
using System;

namespace SharedClasses
{
    public class ItemSelectedEventArgs : EventArgs
    {
        public int Index { get; set; }
        public int LastIndex { get; set; }
        public int Tag { get; set; }
    }
}
