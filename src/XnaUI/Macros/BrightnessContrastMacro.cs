/*
 * Supplies a fixed one-finger drag as data and holds no state. LstDemo gives eleven frames for
 * touch id 0: an empty frame, a press at (120, 522.5), eight moves to the right along y = 522.5,
 * and a release at (230, 522.5). LstHold lists the frame indices 0 to 10 in order, padded with -1
 * entries. Each getter returns a freshly built array on every read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Brightness Contrast: drags the Brightness slider to the right.
    public class BrightnessContrastMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries. 0 and 1 come first, then four -1 entries, then each index from
        /// 2 to 9 followed by two -1 entries, and finally 10 followed by one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The 110-unit run from 120 to 230 is split into eight steps of 110 / 8 = 13.75.
                // These are written to one decimal (133.8, 147.5, 161.2, 175), so neighbouring
                // gaps differ by up to 0.1. Each entry's previous position repeats the position of
                // the frame before it.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(120f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(133.8f, 522.5f), TouchLocationState.Pressed, new Vector2(120f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(147.5f, 522.5f), TouchLocationState.Moved, new Vector2(133.8f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(161.2f, 522.5f), TouchLocationState.Moved, new Vector2(147.5f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 522.5f), TouchLocationState.Moved, new Vector2(161.2f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(188.8f, 522.5f), TouchLocationState.Moved, new Vector2(175f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(202.5f, 522.5f), TouchLocationState.Moved, new Vector2(188.8f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(216.2f, 522.5f), TouchLocationState.Moved, new Vector2(202.5f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(230f, 522.5f), TouchLocationState.Moved, new Vector2(216.2f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(230f, 522.5f), TouchLocationState.Moved, new Vector2(230f, 522.5f)) })
                };
            }
        }
    }
}
