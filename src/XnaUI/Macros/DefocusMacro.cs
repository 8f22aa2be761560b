/*
 * Describes a fixed one-finger stroke with a corner, as data only. LstDemo has eleven frames for
 * touch id 0. There is an empty frame, a press at (120, 180), three moves right along y = 180,
 * five moves down and slightly left to (160, 300), and a release there. LstHold lists those
 * indices 0 to 10 in order, with -1 entries between them. Fresh arrays are returned on each read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Defocus: brushes the part that stays in focus.
    public class DefocusMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries. Index 1 has four -1 entries after it, indices 2 to 9 have two
        /// each, and index 10 has one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The first leg steps 25.8 in x, from 120 to 197.4. The next leg goes from (197.4,
                // 180) to (160, 300) in five steps of roughly (-8, 24.5); the first of these is
                // shorter, at (-4.8, 22.1). Each entry's previous values match the frame before
                // it.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(120f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(145.8f, 180f), TouchLocationState.Pressed, new Vector2(120f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(171.6f, 180f), TouchLocationState.Moved, new Vector2(145.8f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(197.4f, 180f), TouchLocationState.Moved, new Vector2(171.6f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(192.6f, 202.1f), TouchLocationState.Moved, new Vector2(197.4f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(184.5f, 226.5f), TouchLocationState.Moved, new Vector2(192.6f, 202.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(176.3f, 251f), TouchLocationState.Moved, new Vector2(184.5f, 226.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(168.2f, 275.5f), TouchLocationState.Moved, new Vector2(176.3f, 251f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 300f), TouchLocationState.Moved, new Vector2(168.2f, 275.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(160f, 300f), TouchLocationState.Moved, new Vector2(160f, 300f)) })
                };
            }
        }
    }
}
