/*
 * Holds a replayable touch script. LstDemo is a press at (140, 220), eight moves and a release at
 * (195, 245). LstHold orders the indices 0 to 10 of those snapshots, with -1 entries between them.
 * Both properties build fresh arrays on every read, so callers may change what they get.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Fluid: pushes the photo along a short stroke.
    public class FluidMacro : IMacro
    {
        /// <summary>
        /// Every value other than -1 is an index into the eleven LstDemo entries. The gap after
        /// index 1 holds four -1 entries, and later gaps hold two.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Each Moved entry carries the previous entry's position as its own previous
                // position. The 55 by 25 span over eight moves gives steps of 6.875 and 3.125,
                // written to one decimal, such as 146.9 and 223.1 for the first move. The release
                // sits on the last point with no step.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(140f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(146.9f, 223.1f), TouchLocationState.Pressed, new Vector2(140f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(153.8f, 226.2f), TouchLocationState.Moved, new Vector2(146.9f, 223.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160.6f, 229.4f), TouchLocationState.Moved, new Vector2(153.8f, 226.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(167.5f, 232.5f), TouchLocationState.Moved, new Vector2(160.6f, 229.4f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(174.4f, 235.6f), TouchLocationState.Moved, new Vector2(167.5f, 232.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(181.2f, 238.8f), TouchLocationState.Moved, new Vector2(174.4f, 235.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(188.1f, 241.9f), TouchLocationState.Moved, new Vector2(181.2f, 238.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(195f, 245f), TouchLocationState.Moved, new Vector2(188.1f, 241.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(195f, 245f), TouchLocationState.Moved, new Vector2(195f, 245f)) })
                };
            }
        }
    }
}
