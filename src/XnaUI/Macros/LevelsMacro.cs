/*
 * Lays out a slow horizontal drag as touch data. After an empty first snapshot, LstDemo gives a
 * press at (160, 540), eight moves and a release at (205, 540). LstHold names those snapshots by
 * index 0 to 10, with -1 entries between. Both arrays are recreated on each read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Levels: drags the middle of the range slider to the right.
    public class LevelsMacro : IMacro
    {
        /// <summary>
        /// The values 0 through 10 appear once each in rising order, so each LstDemo snapshot is
        /// referenced exactly once. -1 matches no snapshot.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // y stays at 540. The 45-unit span over eight moves gives steps of 5.625, written
                // to one decimal: 165.6, 171.2, 176.9 and so on up to 205. Each previous position
                // equals the position of the entry before, and the release stays where the last
                // move ended.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(165.6f, 540f), TouchLocationState.Pressed, new Vector2(160f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(171.2f, 540f), TouchLocationState.Moved, new Vector2(165.6f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(176.9f, 540f), TouchLocationState.Moved, new Vector2(171.2f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 540f), TouchLocationState.Moved, new Vector2(176.9f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(188.1f, 540f), TouchLocationState.Moved, new Vector2(182.5f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(193.8f, 540f), TouchLocationState.Moved, new Vector2(188.1f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(199.4f, 540f), TouchLocationState.Moved, new Vector2(193.8f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 540f), TouchLocationState.Moved, new Vector2(199.4f, 540f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(205f, 540f), TouchLocationState.Moved, new Vector2(205f, 540f)) })
                };
            }
        }
    }
}
