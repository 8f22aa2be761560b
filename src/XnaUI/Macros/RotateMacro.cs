using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Rotate: turns the photo with a drag on its right side.
    public class RotateMacro : IMacro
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
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(240f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(243.8f, 160f), TouchLocationState.Pressed, new Vector2(240f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(247.5f, 170f), TouchLocationState.Moved, new Vector2(243.8f, 160f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(251.2f, 180f), TouchLocationState.Moved, new Vector2(247.5f, 170f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(255f, 190f), TouchLocationState.Moved, new Vector2(251.2f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(251.2f, 200f), TouchLocationState.Moved, new Vector2(255f, 190f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(247.5f, 210f), TouchLocationState.Moved, new Vector2(251.2f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(243.8f, 220f), TouchLocationState.Moved, new Vector2(247.5f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(240f, 230f), TouchLocationState.Moved, new Vector2(243.8f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(240f, 230f), TouchLocationState.Moved, new Vector2(240f, 230f)) })
                };
            }
        }
    }
}
