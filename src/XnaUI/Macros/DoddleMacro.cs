using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Doddle: drags the doddle over the photo.
    public class DoddleMacro : IMacro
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
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(150f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(156.2f, 206.2f), TouchLocationState.Pressed, new Vector2(150f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(162.5f, 212.5f), TouchLocationState.Moved, new Vector2(156.2f, 206.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(168.8f, 218.8f), TouchLocationState.Moved, new Vector2(162.5f, 212.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 225f), TouchLocationState.Moved, new Vector2(168.8f, 218.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(181.2f, 231.2f), TouchLocationState.Moved, new Vector2(175f, 225f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(187.5f, 237.5f), TouchLocationState.Moved, new Vector2(181.2f, 231.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(193.8f, 243.8f), TouchLocationState.Moved, new Vector2(187.5f, 237.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(200f, 250f), TouchLocationState.Moved, new Vector2(193.8f, 243.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(200f, 250f), TouchLocationState.Moved, new Vector2(200f, 250f)) })
                };
            }
        }
    }
}
