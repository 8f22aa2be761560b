/*
 * Scripts a single left drag for finger id 0 as eleven touch snapshots in LstDemo. Alongside it,
 * LstHold is a 32-entry int sequence whose non-negative values run 0 to 10, the same range as the
 * snapshot positions. Each getter builds a new array on every read, so a change a caller makes to
 * one result never reaches the next read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Straighten: drags the rotation ruler to the left.
    public class StraightenMacro : IMacro
    {
        public int[] LstHold
        {
            // Values 0 to 10 appear once each, in ascending order. Four -1 entries follow 1, two
            // sit before each later value, and one ends the array. Changing the snapshot count in
            // LstDemo puts these values out of step with its positions.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Entry 0 holds no touches. The press at x 180 is followed by eight moves of 7.5
                // px along y 543, ending at x 120, which makes a 60 px drag. The release repeats
                // that point.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(180f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(172.5f, 543f), TouchLocationState.Pressed, new Vector2(180f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(165f, 543f), TouchLocationState.Moved, new Vector2(172.5f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(157.5f, 543f), TouchLocationState.Moved, new Vector2(165f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 543f), TouchLocationState.Moved, new Vector2(157.5f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(142.5f, 543f), TouchLocationState.Moved, new Vector2(150f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(135f, 543f), TouchLocationState.Moved, new Vector2(142.5f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(127.5f, 543f), TouchLocationState.Moved, new Vector2(135f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 543f), TouchLocationState.Moved, new Vector2(127.5f, 543f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(120f, 543f), TouchLocationState.Moved, new Vector2(120f, 543f)) })
                };
            }
        }
    }
}
