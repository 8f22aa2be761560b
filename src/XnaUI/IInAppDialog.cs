/*
 * Contract for a type that raises a Closed event with plain EventArgs.
 */
using System;

namespace XnaUI
{
    public interface IInAppDialog
    {
        event EventHandler Closed;
    }
}
