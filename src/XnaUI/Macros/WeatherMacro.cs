/*
 * Replays a one-finger stroke as recorded touch frames. LstDemo holds eleven TouchCollections: an
 * empty one, a press, eight moves and a release. LstHold is the same 32-entry schedule as the
 * other macros, in which the values 0 through 10 each appear once, in order, separated by -1
 * entries. Each getter returns a freshly built array on every read, so changes a caller makes
 * never reach the next read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Weather: paints the weather brush across the top.
    public class WeatherMacro : IMacro
    {
        public int[] LstHold
        {
            // Non-negative entries land at positions 0, 1, 6, 9 and then every third slot up to
            // 30, followed by a trailing -1. Each of 0 to 10 names one LstDemo frame.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Each frame's previous state and position repeat the prior frame, keeping the
                // touch id 0 chain intact. x rises by 25 per move from 60 to 260. y goes 90, 97.5,
                // 105, 112.5 and peaks at 120 on the fifth frame, then returns to 90. The stroke
                // dips lower on screen in its middle and ends level with its start.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(60f, 90f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(85f, 97.5f), TouchLocationState.Pressed, new Vector2(60f, 90f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(110f, 105f), TouchLocationState.Moved, new Vector2(85f, 97.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(135f, 112.5f), TouchLocationState.Moved, new Vector2(110f, 105f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 120f), TouchLocationState.Moved, new Vector2(135f, 112.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(185f, 112.5f), TouchLocationState.Moved, new Vector2(160f, 120f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(210f, 105f), TouchLocationState.Moved, new Vector2(185f, 112.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(235f, 97.5f), TouchLocationState.Moved, new Vector2(210f, 105f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(260f, 90f), TouchLocationState.Moved, new Vector2(235f, 97.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(260f, 90f), TouchLocationState.Moved, new Vector2(260f, 90f)) })
                };
            }
        }
    }
}
