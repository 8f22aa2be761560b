/*
 * Holds a fixed V-shaped one-finger stroke as data and has no behaviour. LstDemo gives eleven
 * frames for touch id 0: an empty frame, a press at (80, 90), four moves down to (160, 200), four
 * moves back up to (240, 90), and a release there. LstHold lists frame indices 0 to 10 in order,
 * with -1 padding. Both getters allocate new arrays each time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Confeti: throws confeti along a stroke.
    public class ConfetiMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries: four -1 entries after 1, two after each index from 2 to 9, and
        /// a single one after 10.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Every step adds 20 to x, while y changes by +27.5 for four steps and then -27.5
                // for four. The two legs are mirror images around x = 160, and the stroke ends at
                // the height where it began. Each entry also stores the previous frame.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(80f, 90f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(100f, 117.5f), TouchLocationState.Pressed, new Vector2(80f, 90f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 145f), TouchLocationState.Moved, new Vector2(100f, 117.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(140f, 172.5f), TouchLocationState.Moved, new Vector2(120f, 145f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 200f), TouchLocationState.Moved, new Vector2(140f, 172.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 172.5f), TouchLocationState.Moved, new Vector2(160f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(200f, 145f), TouchLocationState.Moved, new Vector2(180f, 172.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 117.5f), TouchLocationState.Moved, new Vector2(200f, 145f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(240f, 90f), TouchLocationState.Moved, new Vector2(220f, 117.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(240f, 90f), TouchLocationState.Moved, new Vector2(240f, 90f)) })
                };
            }
        }
    }
}
