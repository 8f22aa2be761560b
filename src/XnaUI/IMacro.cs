/*
 * Contract supplying a touch script: an int array, LstHold, and an array of TouchCollection
 * frames, LstDemo.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    public interface IMacro
    {
        int[] LstHold { get; }

        TouchCollection[] LstDemo { get; }
    }
}
