/*
 * Encodes a fixed horizontal one-finger stroke as data, with no state. LstDemo gives eleven frames
 * for touch id 0: an empty frame, a press at (115, 210), eight moves to the right along y = 210,
 * and a release at (205, 210). LstHold lists the indices 0 to 10 of those frames in ascending
 * order, padded with -1. Each access builds new arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Detail: brushes over the eyes.
    public class DetailMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries: 0 and 1, then four -1 entries, then each of 2 to 9 followed by
        /// two -1 entries, and 10 followed by one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The 90 units from 115 to 205 split into eight steps of 11.25. These are written
                // to one decimal (126.2, 137.5, 148.8, 160), so the gaps alternate between 11.2
                // and 11.3. Previous state and position repeat the prior frame.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(115f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(126.2f, 210f), TouchLocationState.Pressed, new Vector2(115f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(137.5f, 210f), TouchLocationState.Moved, new Vector2(126.2f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(148.8f, 210f), TouchLocationState.Moved, new Vector2(137.5f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 210f), TouchLocationState.Moved, new Vector2(148.8f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(171.2f, 210f), TouchLocationState.Moved, new Vector2(160f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 210f), TouchLocationState.Moved, new Vector2(171.2f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(193.8f, 210f), TouchLocationState.Moved, new Vector2(182.5f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 210f), TouchLocationState.Moved, new Vector2(193.8f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(205f, 210f), TouchLocationState.Moved, new Vector2(205f, 210f)) })
                };
            }
        }
    }
}
