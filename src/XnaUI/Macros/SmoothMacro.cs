/*
 * Holds a short bent stroke as replay data. LstDemo has eleven touch snapshots of id 0: empty, a
 * press at (110, 250), eight moves, and a release at (120, 290). LstHold lists indices 0 to 10 of
 * them in rising order, with -1 entries between. Both getters return new arrays each time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Smooth: brushes over the cheek.
    public class SmoothMacro : IMacro
    {
        /// <summary>
        /// Every value except -1 is an LstDemo index. Index 1 is followed by four -1 entries, and
        /// each of 2 to 9 by two.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The first four moves each go about 9 right and 4.5 down, reaching (146.1,
                // 268.1). The path then turns back left, ending with three steps of 8.4 left and
                // 5.6 down into (120, 290). The release stays at that point.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(110f, 250f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(119f, 254.5f), TouchLocationState.Pressed, new Vector2(110f, 250f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(128.1f, 259f), TouchLocationState.Moved, new Vector2(119f, 254.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(137.1f, 263.5f), TouchLocationState.Moved, new Vector2(128.1f, 259f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(146.1f, 268.1f), TouchLocationState.Moved, new Vector2(137.1f, 263.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(145.2f, 273.2f), TouchLocationState.Moved, new Vector2(146.1f, 268.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(136.8f, 278.8f), TouchLocationState.Moved, new Vector2(145.2f, 273.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(128.4f, 284.4f), TouchLocationState.Moved, new Vector2(136.8f, 278.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 290f), TouchLocationState.Moved, new Vector2(128.4f, 284.4f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(120f, 290f), TouchLocationState.Moved, new Vector2(120f, 290f)) })
                };
            }
        }
    }
}
