/*
 * Supplies a scripted demo made of two one-finger strokes as TouchCollection frames, with an index
 * list that names each frame once in order. Both getters build new arrays on every call. The first
 * stroke runs diagonally over frames 1 to 10. The second, in frames 11 to 18, drags straight right
 * along y 497.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Body Curves: marks the part of the body to curve, then drags the curve ruler to the right.
    public class BodyCurvesMacro : IMacro
    {
        public int[] LstHold
        {
            // Indices 0 through 18 appear once each, in ascending order, matching the 19 frames of
            // LstDemo; -1 entries fill the gaps. The longest run of -1 lies between 10 and 11,
            // which separates the two strokes, four follow 1 and 11, two separate most other
            // pairs, and one ends the list.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 11, -1, -1, -1, -1, 12, -1, -1, 13, -1, -1, 14, -1, -1, 15, -1, -1, 16, -1, -1, 17, -1, -1, 18, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Frame 0 has no touch. The first stroke presses at (130, 200), moves 7.5 px right
                // and down in each of eight frames to (190, 260), and releases there, 60 px along
                // each axis. The second presses at (160, 497), moves right 10 px per frame to x
                // 220, and releases. Each moving frame's previous location equals the prior
                // frame's position.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(130f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(137.5f, 207.5f), TouchLocationState.Pressed, new Vector2(130f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(145f, 215f), TouchLocationState.Moved, new Vector2(137.5f, 207.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(152.5f, 222.5f), TouchLocationState.Moved, new Vector2(145f, 215f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 230f), TouchLocationState.Moved, new Vector2(152.5f, 222.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(167.5f, 237.5f), TouchLocationState.Moved, new Vector2(160f, 230f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 245f), TouchLocationState.Moved, new Vector2(167.5f, 237.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 252.5f), TouchLocationState.Moved, new Vector2(175f, 245f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 260f), TouchLocationState.Moved, new Vector2(182.5f, 252.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(190f, 260f), TouchLocationState.Moved, new Vector2(190f, 260f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(170f, 497f), TouchLocationState.Pressed, new Vector2(160f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 497f), TouchLocationState.Moved, new Vector2(170f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 497f), TouchLocationState.Moved, new Vector2(180f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(200f, 497f), TouchLocationState.Moved, new Vector2(190f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(210f, 497f), TouchLocationState.Moved, new Vector2(200f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 497f), TouchLocationState.Moved, new Vector2(210f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(220f, 497f), TouchLocationState.Moved, new Vector2(220f, 497f)) })
                };
            }
        }
    }
}
