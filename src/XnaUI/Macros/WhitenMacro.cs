/*
 * Replays a short horizontal stroke as recorded touch frames. LstDemo holds eleven
 * TouchCollections: an empty one, a press at (135, 300), eight moves and a release. LstHold is a
 * 32-entry schedule in which the values 0 through 10 each appear once, in order, separated by -1
 * entries. Both getters allocate new arrays on every read, so callers can keep or alter what they
 * receive without affecting later reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Whiten: brushes along the teeth.
    public class WhitenMacro : IMacro
    {
        public int[] LstHold
        {
            // Values occupy positions 0, 1, 6, 9, 12 and every third slot through 30, with a
            // trailing -1. The values 0 to 10 correspond to LstDemo's eleven indices.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Every move records the previous frame as its previous location. x climbs by
                // about 6.25 per move, rounded to one decimal (141.2, 147.5, 153.8, 160), up to
                // 185. y drifts from 300 to 302 by about 0.25 per move, giving a 50-pixel, nearly
                // level stroke to the right that ends with a release in place.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(135f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(141.2f, 300.2f), TouchLocationState.Pressed, new Vector2(135f, 300f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(147.5f, 300.5f), TouchLocationState.Moved, new Vector2(141.2f, 300.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(153.8f, 300.8f), TouchLocationState.Moved, new Vector2(147.5f, 300.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 301f), TouchLocationState.Moved, new Vector2(153.8f, 300.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(166.2f, 301.2f), TouchLocationState.Moved, new Vector2(160f, 301f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(172.5f, 301.5f), TouchLocationState.Moved, new Vector2(166.2f, 301.2f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(178.8f, 301.8f), TouchLocationState.Moved, new Vector2(172.5f, 301.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(185f, 302f), TouchLocationState.Moved, new Vector2(178.8f, 301.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(185f, 302f), TouchLocationState.Moved, new Vector2(185f, 302f)) })
                };
            }
        }
    }
}
