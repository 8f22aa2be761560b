/*
 * Stores a diagonal single-finger drag. LstDemo is an eleven-entry touch script: empty, a press at
 * (160, 180), eight moves, and a release at (220, 240). LstHold lists the script's indices 0 to 10
 * in order, padded with -1. Any change to the script's length must be mirrored in LstHold.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Lighting: drags the light over the photo.
    public class LightingMacro : IMacro
    {
        /// <summary>
        /// Of the 32 values, eleven are indices and the rest are -1. Four -1 entries come after
        /// index 1, two after each of 2 to 9, and one after 10.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Both coordinates grow by 7.5 per move, so the drag runs 60 right and 60 down
                // along a 45-degree line. Each Moved entry records the point of the entry before
                // as its previous position, and the release repeats (220, 240).
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(167.5f, 187.5f), TouchLocationState.Pressed, new Vector2(160f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 195f), TouchLocationState.Moved, new Vector2(167.5f, 187.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 202.5f), TouchLocationState.Moved, new Vector2(175f, 195f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 210f), TouchLocationState.Moved, new Vector2(182.5f, 202.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(197.5f, 217.5f), TouchLocationState.Moved, new Vector2(190f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 225f), TouchLocationState.Moved, new Vector2(197.5f, 217.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(212.5f, 232.5f), TouchLocationState.Moved, new Vector2(205f, 225f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 240f), TouchLocationState.Moved, new Vector2(212.5f, 232.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(220f, 240f), TouchLocationState.Moved, new Vector2(220f, 240f)) })
                };
            }
        }
    }
}
