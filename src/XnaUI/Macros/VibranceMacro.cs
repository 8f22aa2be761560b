using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Vibrance: drags the Vibrance slider to the right.
    public class VibranceMacro : IMacro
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
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(120f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(135f, 551.5f), TouchLocationState.Pressed, new Vector2(120f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 551.5f), TouchLocationState.Moved, new Vector2(135f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(165f, 551.5f), TouchLocationState.Moved, new Vector2(150f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 551.5f), TouchLocationState.Moved, new Vector2(165f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(195f, 551.5f), TouchLocationState.Moved, new Vector2(180f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(210f, 551.5f), TouchLocationState.Moved, new Vector2(195f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(225f, 551.5f), TouchLocationState.Moved, new Vector2(210f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(240f, 551.5f), TouchLocationState.Moved, new Vector2(225f, 551.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(240f, 551.5f), TouchLocationState.Moved, new Vector2(240f, 551.5f)) })
                };
            }
        }
    }
}
