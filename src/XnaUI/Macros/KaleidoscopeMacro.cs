/*
 * Supplies a fixed three-frame touch script with a matching three-entry int array; both properties
 * build new arrays on each read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI;
public class KaleidoscopeMacro : IMacro
{
    public int[] LstHold => new int[] { 1, 2, -1 };

    /// <summary>
    /// Frames go from no touches, to touch 10000 moved at the origin after a press there, to
    /// touches 0 and 10000 both released.
    /// </summary>
    public TouchCollection[] LstDemo => new TouchCollection[]{
        new TouchCollection(new TouchLocation[0])
        , new (new[] { new TouchLocation(10000, TouchLocationState.Moved, Vector2.Zero, TouchLocationState.Pressed, Vector2.Zero) })
        , new (new[] { new TouchLocation(0, TouchLocationState.Released, new(114.5f,135.5f)),new TouchLocation(10000, TouchLocationState.Released, Vector2.Zero, TouchLocationState.Pressed, Vector2.Zero) })
    };
}
