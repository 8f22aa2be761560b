/*
 * Describes two gestures in a row for one finger, as fixed data with no logic. The first is a tap:
 * a press and a release at (16.6, 513.9). The second is a press at (160, 220), eight diagonal
 * moves, and a release at (210, 270). LstDemo holds these thirteen frames for touch id 0, starting
 * with an empty frame. LstHold lists the indices 0 to 12 of those frames in order, with -1 entries
 * between them. New arrays are built on every read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Doddle: taps the first doddle of the list, which is put on the photo, then drags on it.
    public class DoddleMacro : IMacro
    {
        /// <summary>
        /// The array has 44 entries. Index 1 is followed by two -1 entries and index 2 by ten.
        /// Indices 3 to 11 are each followed by two, and 12 ends the array with one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1, -1, 11, -1, -1, 12, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Frame 2 releases at the press point with Pressed as its previous state, so the
                // tap has no movement. Frame 3 starts a new press on the same id 0 and carries no
                // previous values. Each later move adds 6.25 to both x and y (166.2, 172.5,
                // 178.8), which covers 50 units on each axis by the release.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(16.6f, 513.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(16.6f, 513.9f), TouchLocationState.Pressed, new Vector2(16.6f, 513.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(166.2f, 226.2f), TouchLocationState.Pressed, new Vector2(160f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(172.5f, 232.5f), TouchLocationState.Moved, new Vector2(166.2f, 226.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(178.8f, 238.8f), TouchLocationState.Moved, new Vector2(172.5f, 232.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(185f, 245f), TouchLocationState.Moved, new Vector2(178.8f, 238.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(191.2f, 251.2f), TouchLocationState.Moved, new Vector2(185f, 245f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(197.5f, 257.5f), TouchLocationState.Moved, new Vector2(191.2f, 251.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(203.8f, 263.8f), TouchLocationState.Moved, new Vector2(197.5f, 257.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(210f, 270f), TouchLocationState.Moved, new Vector2(203.8f, 263.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(210f, 270f), TouchLocationState.Moved, new Vector2(210f, 270f)) })
                };
            }
        }
    }
}
