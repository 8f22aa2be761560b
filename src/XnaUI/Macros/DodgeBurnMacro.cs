/*
 * Describes a scripted one-finger drag as plain data. LstDemo gives eleven touch snapshots: an
 * empty one, a press, eight moves and a release. LstHold names their indices 0 to 10 in order,
 * padded with -1 entries. The two arrays match only by index, so a change to one needs the same
 * change to the other.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Dodge Burn: brushes over the hair.
    public class DodgeBurnMacro : IMacro
    {
        /// <summary>
        /// Of the 32 values, the non-negative ones run from 0 to 10, once each. Four -1 entries
        /// follow index 1, two follow each later index, and one ends the list.
        /// </summary>
        public int[] LstHold
        {
            // The array is built anew on every read, so changing a returned copy does not affect
            // the next read.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Contact id 0 runs through every entry. x moves up 15 per step, from 100 to 220.
                // y falls 5 per step to 100 at entry 5, then climbs back to 120. The release
                // repeats (220, 120), so the last step covers no distance.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(100f, 120f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(115f, 115f), TouchLocationState.Pressed, new Vector2(100f, 120f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 110f), TouchLocationState.Moved, new Vector2(115f, 115f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(145f, 105f), TouchLocationState.Moved, new Vector2(130f, 110f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 100f), TouchLocationState.Moved, new Vector2(145f, 105f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 105f), TouchLocationState.Moved, new Vector2(160f, 100f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 110f), TouchLocationState.Moved, new Vector2(175f, 105f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 115f), TouchLocationState.Moved, new Vector2(190f, 110f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 120f), TouchLocationState.Moved, new Vector2(205f, 115f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(220f, 120f), TouchLocationState.Moved, new Vector2(220f, 120f)) })
                };
            }
        }
    }
}
