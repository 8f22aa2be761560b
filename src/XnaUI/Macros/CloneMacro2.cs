/*
 * Provides a fixed one-finger drag as data and keeps no state. LstDemo holds eleven frames for
 * touch id 0: an empty frame, a press at (200, 160), eight moves to the left and down the screen,
 * and a release at (120, 260). LstHold orders the frame indices 0 to 10 with -1 entries between
 * them. New arrays are produced on every read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Clone, second demo: paints the cloned part in another place.
    public class CloneMacro2 : IMacro
    {
        /// <summary>
        /// The array has 32 entries: four -1 entries after index 1, two after each of 2 to 9, and
        /// one trailing after 10.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Each step changes the position by (-10, 12.5), so eight steps give (-80, 100)
                // from the press. Because y grows downward, the finger moves toward the lower
                // left. Each Moved or Released entry records the preceding frame's state and
                // position.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(200f, 160f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 172.5f), TouchLocationState.Pressed, new Vector2(200f, 160f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 185f), TouchLocationState.Moved, new Vector2(190f, 172.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(170f, 197.5f), TouchLocationState.Moved, new Vector2(180f, 185f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 210f), TouchLocationState.Moved, new Vector2(170f, 197.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 222.5f), TouchLocationState.Moved, new Vector2(160f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(140f, 235f), TouchLocationState.Moved, new Vector2(150f, 222.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 247.5f), TouchLocationState.Moved, new Vector2(140f, 235f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 260f), TouchLocationState.Moved, new Vector2(130f, 247.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(120f, 260f), TouchLocationState.Moved, new Vector2(120f, 260f)) })
                };
            }
        }
    }
}
