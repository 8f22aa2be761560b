/*
 * Supplies a one-finger horizontal drag as touch frames in LstDemo. LstHold lists each frame index
 * from 0 to 10 once, in order, with -1 entries between them. The stroke presses at (201.5, 246.5),
 * moves left to (171.5, 246.5) and releases there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Body: drags the body layer's bottom right corner inwards, which narrows the waist.
    public class BodyMacro : IMacro
    {
        public int[] LstHold
        {
            // The array has 32 entries: index 0, then index 1 (the press) followed by four -1
            // entries, then indices 2 to 9 each followed by two, and finally 10 (the release)
            // followed by one.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The 30-pixel leftward drag is split over eight moves of about 3.75, rounded to
                // one decimal (201.5, 197.8, 194, 190.2, 186.5), so the steps alternate between
                // 3.7 and 3.8. The y value stays at 246.5, and the previous values of each frame
                // match the frame before it.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(201.5f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(197.8f, 246.5f), TouchLocationState.Pressed, new Vector2(201.5f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(194f, 246.5f), TouchLocationState.Moved, new Vector2(197.8f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190.2f, 246.5f), TouchLocationState.Moved, new Vector2(194f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(186.5f, 246.5f), TouchLocationState.Moved, new Vector2(190.2f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.8f, 246.5f), TouchLocationState.Moved, new Vector2(186.5f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(179f, 246.5f), TouchLocationState.Moved, new Vector2(182.8f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175.2f, 246.5f), TouchLocationState.Moved, new Vector2(179f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(171.5f, 246.5f), TouchLocationState.Moved, new Vector2(175.2f, 246.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(171.5f, 246.5f), TouchLocationState.Moved, new Vector2(171.5f, 246.5f)) })
                };
            }
        }
    }
}
