/*
 * Replays a one-finger drag as recorded touch frames. LstDemo holds eleven TouchCollections: an
 * empty one, a press, eight moves and a release. LstHold is a 32-entry schedule in which the
 * values 0 through 10 each appear once, in order, with -1 entries between them. Both getters build
 * new arrays on every read, so a caller may change what it gets without affecting later reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Vignette: drags the width ruler to the left.
    public class VignetteMacro : IMacro
    {
        public int[] LstHold
        {
            // Values sit at positions 0, 1, 6, 9, 12 and then every third slot up to 30. Four -1
            // entries follow the 1, two follow each later value, and one trails the 10. The values
            // 0 to 10 match the eleven indices of LstDemo.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Each Moved or Released frame gives the previous frame's state and position as
                // its own previous, so TryGetPreviousLocation links the chain. Moving from 120 to
                // 60, x falls by 7.5 per move while y stays at 450, a 60-pixel drag. The release
                // repeats the last position.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(120f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(112.5f, 450f), TouchLocationState.Pressed, new Vector2(120f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(105f, 450f), TouchLocationState.Moved, new Vector2(112.5f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(97.5f, 450f), TouchLocationState.Moved, new Vector2(105f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(90f, 450f), TouchLocationState.Moved, new Vector2(97.5f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(82.5f, 450f), TouchLocationState.Moved, new Vector2(90f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(75f, 450f), TouchLocationState.Moved, new Vector2(82.5f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(67.5f, 450f), TouchLocationState.Moved, new Vector2(75f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(60f, 450f), TouchLocationState.Moved, new Vector2(67.5f, 450f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(60f, 450f), TouchLocationState.Moved, new Vector2(60f, 450f)) })
                };
            }
        }
    }
}
