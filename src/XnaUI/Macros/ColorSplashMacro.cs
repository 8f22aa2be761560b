/*
 * Supplies a fixed bent one-finger stroke as data, with no logic. LstDemo has eleven frames for
 * touch id 0: an empty frame, a press at (120, 200), four moves to the right, four moves back
 * toward the lower left, and a release at (150, 280). LstHold lists the indices 0 to 10 of those
 * frames in order, separated by -1 entries. Each read returns new arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Color Splash: brushes the colour back on the face.
    public class ColorSplashMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries. Index 1 is followed by four -1 entries, each of 2 to 9 by two,
        /// and 10 by one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The first leg steps by about (19.5, 4.9) up to the turn at (197.9, 219.5). The
                // second leg runs to (150, 280) in four uneven steps: the first shifts x by -9.4,
                // the rest by about -12.8. Previous state and position always copy the frame
                // before.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(120f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(139.5f, 204.9f), TouchLocationState.Pressed, new Vector2(120f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(158.9f, 209.7f), TouchLocationState.Moved, new Vector2(139.5f, 204.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(178.4f, 214.6f), TouchLocationState.Moved, new Vector2(158.9f, 209.7f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(197.9f, 219.5f), TouchLocationState.Moved, new Vector2(178.4f, 214.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(188.5f, 233.7f), TouchLocationState.Moved, new Vector2(197.9f, 219.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175.7f, 249.2f), TouchLocationState.Moved, new Vector2(188.5f, 233.7f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(162.8f, 264.6f), TouchLocationState.Moved, new Vector2(175.7f, 249.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 280f), TouchLocationState.Moved, new Vector2(162.8f, 264.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(150f, 280f), TouchLocationState.Moved, new Vector2(150f, 280f)) })
                };
            }
        }
    }
}
