using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Text on Path: draws the path the text follows across the photo.
    public class TextonPathMacro : IMacro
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
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(70f, 240f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(92.5f, 231.2f), TouchLocationState.Pressed, new Vector2(70f, 240f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(115f, 222.5f), TouchLocationState.Moved, new Vector2(92.5f, 231.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(137.5f, 213.8f), TouchLocationState.Moved, new Vector2(115f, 222.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 205f), TouchLocationState.Moved, new Vector2(137.5f, 213.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 213.8f), TouchLocationState.Moved, new Vector2(160f, 205f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 222.5f), TouchLocationState.Moved, new Vector2(182.5f, 213.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(227.5f, 231.2f), TouchLocationState.Moved, new Vector2(205f, 222.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(250f, 240f), TouchLocationState.Moved, new Vector2(227.5f, 231.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(250f, 240f), TouchLocationState.Moved, new Vector2(250f, 240f)) })
                };
            }
        }
    }
}
