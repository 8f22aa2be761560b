/*
 * Expresses a short vertical nudge as touch data. LstDemo holds eleven snapshots of contact id 0:
 * empty, a press at (160, 330), eight moves, and a release at (160, 350). LstHold lists indices 0
 * to 10 into them, with -1 entries between. Each property read allocates a new array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // ReShape: pushes the chin a little.
    public class ReShapeMacro : IMacro
    {
        /// <summary>
        /// Eleven of the 32 values are LstDemo indices. Four -1 entries follow index 1, and two
        /// follow each of 2 to 9.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // x is fixed at 160 while y grows 2.5 per move, so the whole drag covers just 20
                // units downward. Each move records the point of the entry before as its previous
                // position, and the release stays at (160, 350).
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 330f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 332.5f), TouchLocationState.Pressed, new Vector2(160f, 330f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 335f), TouchLocationState.Moved, new Vector2(160f, 332.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 337.5f), TouchLocationState.Moved, new Vector2(160f, 335f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 340f), TouchLocationState.Moved, new Vector2(160f, 337.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 342.5f), TouchLocationState.Moved, new Vector2(160f, 340f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 345f), TouchLocationState.Moved, new Vector2(160f, 342.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 347.5f), TouchLocationState.Moved, new Vector2(160f, 345f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 350f), TouchLocationState.Moved, new Vector2(160f, 347.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(160f, 350f), TouchLocationState.Moved, new Vector2(160f, 350f)) })
                };
            }
        }
    }
}
