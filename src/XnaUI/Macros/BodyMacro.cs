using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Body: drags the waist inwards.
    public class BodyMacro : IMacro
    {
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(120f, 340f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(123.8f, 340.6f), TouchLocationState.Pressed, new Vector2(120f, 340f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(127.5f, 341.2f), TouchLocationState.Moved, new Vector2(123.8f, 340.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(131.2f, 341.9f), TouchLocationState.Moved, new Vector2(127.5f, 341.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(135f, 342.5f), TouchLocationState.Moved, new Vector2(131.2f, 341.9f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(138.8f, 343.1f), TouchLocationState.Moved, new Vector2(135f, 342.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(142.5f, 343.8f), TouchLocationState.Moved, new Vector2(138.8f, 343.1f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(146.2f, 344.4f), TouchLocationState.Moved, new Vector2(142.5f, 343.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 345f), TouchLocationState.Moved, new Vector2(146.2f, 344.4f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(150f, 345f), TouchLocationState.Moved, new Vector2(150f, 345f)) })
                };
            }
        }
    }
}
