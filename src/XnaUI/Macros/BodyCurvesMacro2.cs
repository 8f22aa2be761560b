using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Body Curves, second demo: drags the curve ruler to the left.
    public class BodyCurvesMacro2 : IMacro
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
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(200f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 497f), TouchLocationState.Pressed, new Vector2(200f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 497f), TouchLocationState.Moved, new Vector2(190f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(170f, 497f), TouchLocationState.Moved, new Vector2(180f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 497f), TouchLocationState.Moved, new Vector2(170f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 497f), TouchLocationState.Moved, new Vector2(160f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(140f, 497f), TouchLocationState.Moved, new Vector2(150f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 497f), TouchLocationState.Moved, new Vector2(140f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 497f), TouchLocationState.Moved, new Vector2(130f, 497f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(120f, 497f), TouchLocationState.Moved, new Vector2(120f, 497f)) })
                };
            }
        }
    }
}
