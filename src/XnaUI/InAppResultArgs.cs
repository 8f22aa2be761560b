/*
 * Event data with one settable flag, IsReloadRequired, for handlers to read.
 */
using System;

namespace XnaUI
{
    public class InAppResultArgs : EventArgs
    {
        public bool IsReloadRequired { get; set; }
    }
}
