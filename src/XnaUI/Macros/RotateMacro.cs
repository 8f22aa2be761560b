/*
 * Scripts two taps as touch data. After an empty snapshot, LstDemo presses and releases at (139,
 * 561), then at (176, 561). LstHold refers to those five entries by index 0 to 4.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Rotate: taps Right, which turns the photo a quarter, then Horizontal, which flips it.
    public class RotateMacro : IMacro
    {
        public int[] LstHold
        {
            // A long run of -1 values separates index 2, the first release, from index 3, the
            // second press.
            get { return new int[] { 0, 1, -1, -1, 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 3, -1, -1, 4, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The second press is built without a previous state or position, unlike each
                // release.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(139f, 561f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(139f, 561f), TouchLocationState.Pressed, new Vector2(139f, 561f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(176f, 561f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(176f, 561f), TouchLocationState.Pressed, new Vector2(176f, 561f)) })
                };
            }
        }
    }
}
