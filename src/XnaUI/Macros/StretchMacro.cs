/*
 * Scripts a single downward drag for finger id 0 as eleven touch snapshots in LstDemo. LstHold is
 * a 32-entry int sequence whose non-negative values run 0 to 10, matching the positions of those
 * snapshots. Both getters allocate fresh arrays on every read, so a caller that edits a returned
 * array leaves later reads unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Stretch: drags the top line of the part to stretch down.
    public class StretchMacro : IMacro
    {
        public int[] LstHold
        {
            // Each of 0 to 10 appears once, in ascending order. Four -1 entries come after 1, two
            // come before each later value, and a final -1 closes the array. The largest value,
            // 10, is the last position in LstDemo, so the two arrays must change length together.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // After an empty first snapshot, the finger presses at (160, 167.5) and moves 12.5
                // px down eight times to y 267.5, a 100 px drag. Each Moved entry names the entry
                // before it as its previous state and position. The release keeps the last point
                // and reports Moved as its previous state.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 167.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 180f), TouchLocationState.Pressed, new Vector2(160f, 167.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 192.5f), TouchLocationState.Moved, new Vector2(160f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 205f), TouchLocationState.Moved, new Vector2(160f, 192.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 217.5f), TouchLocationState.Moved, new Vector2(160f, 205f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 230f), TouchLocationState.Moved, new Vector2(160f, 217.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 242.5f), TouchLocationState.Moved, new Vector2(160f, 230f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 255f), TouchLocationState.Moved, new Vector2(160f, 242.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 267.5f), TouchLocationState.Moved, new Vector2(160f, 255f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(160f, 267.5f), TouchLocationState.Moved, new Vector2(160f, 267.5f)) })
                };
            }
        }
    }
}
