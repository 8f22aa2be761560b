/*
 * Represents a scripted brush stroke. LstDemo holds eleven snapshots of touch id 0, from an empty
 * frame through a press, eight moves and a release. LstHold walks their indices 0 to 10, with -1
 * entries between. The getters allocate new arrays on each call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // HDR: brushes HDR over the photo.
    public class HdrMacro : IMacro
    {
        /// <summary>
        /// Each value that is not -1 is an index into LstDemo. Index 1 is followed by four -1
        /// entries, and each of 2 to 9 by two.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The path bends. The first three moves each go 47.4 right along y 150, reaching
                // (222.2, 150). The fourth move is short: 3.8 left and 20.3 down. The last four
                // moves each go about 34.6 left and 32.4 down, ending at (80, 300). Every previous
                // position repeats the entry before, and the release keeps (80, 300).
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(80f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(127.4f, 150f), TouchLocationState.Pressed, new Vector2(80f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(174.8f, 150f), TouchLocationState.Moved, new Vector2(127.4f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(222.2f, 150f), TouchLocationState.Moved, new Vector2(174.8f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(218.4f, 170.3f), TouchLocationState.Moved, new Vector2(222.2f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(183.8f, 202.7f), TouchLocationState.Moved, new Vector2(218.4f, 170.3f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(149.2f, 235.1f), TouchLocationState.Moved, new Vector2(183.8f, 202.7f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(114.6f, 267.6f), TouchLocationState.Moved, new Vector2(149.2f, 235.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(80f, 300f), TouchLocationState.Moved, new Vector2(114.6f, 267.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(80f, 300f), TouchLocationState.Moved, new Vector2(80f, 300f)) })
                };
            }
        }
    }
}
