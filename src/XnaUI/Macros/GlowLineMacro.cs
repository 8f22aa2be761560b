/*
 * Defines a demo drag as data. LstDemo is an eleven-step touch script for contact id 0: nothing, a
 * press, eight moves, a release. LstHold lists indices 0 to 10 of that script in order, with -1
 * padding. The two arrays must be kept in step, because LstHold refers to LstDemo only by
 * position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Glow Line: draws a glowing line around the face.
    public class GlowLineMacro : IMacro
    {
        /// <summary>
        /// Four -1 values sit after index 1, and two sit after each of indices 2 to 9. One trailing
        /// -1 ends the 32 values.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // x rises 15 per step from 100 to 220. y falls 10 per step from 160 to 120 at
                // entry 5, then rises to 160 again. Each move's previous position is the position
                // of the entry before it, and the release stays at (220, 160).
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(100f, 160f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(115f, 150f), TouchLocationState.Pressed, new Vector2(100f, 160f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 140f), TouchLocationState.Moved, new Vector2(115f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(145f, 130f), TouchLocationState.Moved, new Vector2(130f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 120f), TouchLocationState.Moved, new Vector2(145f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 130f), TouchLocationState.Moved, new Vector2(160f, 120f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 140f), TouchLocationState.Moved, new Vector2(175f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 150f), TouchLocationState.Moved, new Vector2(190f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 160f), TouchLocationState.Moved, new Vector2(205f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(220f, 160f), TouchLocationState.Moved, new Vector2(220f, 160f)) })
                };
            }
        }
    }
}
