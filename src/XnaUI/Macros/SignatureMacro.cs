/*
 * Exposes, through IMacro, a fixed three-frame sequence of touch collections and a three-entry
 * integer array, both rebuilt on every read.
 */
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI;

public class SignatureMacro : IMacro
{
    /// <summary>
    /// Expression-bodied, so each read returns a new array and edits by a caller don't carry over.
    /// </summary>
    public int[] LstHold => [1, 2, -1];

    /// <summary>
    /// Frames: no touches; touch 10000 moving at the origin after a press; then touch 10000 and
    /// touch 0 both released, only 10000 carrying a previous state.
    /// </summary>
    public TouchCollection[] LstDemo => [
        new TouchCollection([]),
        new TouchCollection([
            new TouchLocation(10000, TouchLocationState.Moved, new Microsoft.Xna.Framework.Vector2(0f, 0f), TouchLocationState.Pressed, new Microsoft.Xna.Framework.Vector2(0f, 0f))
        ]),
        new TouchCollection([
            new TouchLocation(0, TouchLocationState.Released, new Microsoft.Xna.Framework.Vector2(114.5f, 135.5f)),
            new TouchLocation(10000, TouchLocationState.Released, new Microsoft.Xna.Framework.Vector2(0f, 0f), TouchLocationState.Pressed, new Microsoft.Xna.Framework.Vector2(0f, 0f))
        ])
    ];
}
