/*
 * Encodes a horizontal one-finger swipe for playback. LstDemo lists an empty snapshot, a press at
 * (250, 532), eight moves and a release. LstHold steps through their indices 0 to 10, with -1
 * entries in between. LstHold only has meaning alongside LstDemo, since its values are positions
 * in that array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Frames: scrolls the frame list to the left.
    public class FramesMacro : IMacro
    {
        /// <summary>
        /// Holds 32 values. Index 1 is followed by four -1 entries, each of indices 2 to 9 by two,
        /// and index 10 by one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // y stays at 532 throughout, and x drops 15 per move from 250 to 130, so the swipe
                // covers 120 units to the left. Id 0 ties the entries into one contact, and each
                // move's previous point is the point of the entry before it.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(250f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(235f, 532f), TouchLocationState.Pressed, new Vector2(250f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 532f), TouchLocationState.Moved, new Vector2(235f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 532f), TouchLocationState.Moved, new Vector2(220f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 532f), TouchLocationState.Moved, new Vector2(205f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 532f), TouchLocationState.Moved, new Vector2(190f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 532f), TouchLocationState.Moved, new Vector2(175f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(145f, 532f), TouchLocationState.Moved, new Vector2(160f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 532f), TouchLocationState.Moved, new Vector2(145f, 532f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(130f, 532f), TouchLocationState.Moved, new Vector2(130f, 532f)) })
                };
            }
        }
    }
}
