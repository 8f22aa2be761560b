/*
 * Supplies a canned single-touch stroke as two arrays linked by index. LstDemo has eleven touch
 * snapshots, running from empty through a press, eight moves and a release. LstHold gives the
 * indices 0 to 10 in ascending order, separated by -1 entries. Each property read returns a new
 * array.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Funny Brushes: paints a stroke over the photo.
    public class FunnyBrushesMacro : IMacro
    {
        /// <summary>
        /// Every non-negative value is a valid LstDemo position, so adding snapshots means
        /// extending this list too. -1 falls outside the index range.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The stroke is a V. x grows 22.5 per step from 70 to 250. y climbs 25 per step
                // from 150 to 250 at entry 5, then falls back to 150. The release repeats (250,
                // 150), with Moved as its previous state.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(70f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(92.5f, 175f), TouchLocationState.Pressed, new Vector2(70f, 150f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(115f, 200f), TouchLocationState.Moved, new Vector2(92.5f, 175f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(137.5f, 225f), TouchLocationState.Moved, new Vector2(115f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 250f), TouchLocationState.Moved, new Vector2(137.5f, 225f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 225f), TouchLocationState.Moved, new Vector2(160f, 250f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 200f), TouchLocationState.Moved, new Vector2(182.5f, 225f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(227.5f, 175f), TouchLocationState.Moved, new Vector2(205f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(250f, 150f), TouchLocationState.Moved, new Vector2(227.5f, 175f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(250f, 150f), TouchLocationState.Moved, new Vector2(250f, 150f)) })
                };
            }
        }
    }
}
