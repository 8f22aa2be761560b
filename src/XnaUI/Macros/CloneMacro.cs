/*
 * Gives one fixed single-finger drag as data and has no behaviour of its own. LstDemo has eleven
 * frames for touch id 0: an empty frame, a press at (100, 180), eight moves heading right and down
 * the screen, and a release at (180, 240). LstHold lists the indices 0 to 10 of those frames in
 * ascending order, with -1 entries in between. Both properties return newly made arrays on each
 * access.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Clone: drags the clone source over the photo.
    public class CloneMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries. 0 and 1 are adjacent, four -1 entries follow, then each index
        /// from 2 to 9 has two -1 entries after it, and 10 has one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Each step adds (10, 7.5), so eight steps move the point by (80, 60), a straight
                // line of length 100. Each entry's previous values repeat the frame before it, and
                // the release keeps the final position.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(100f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(110f, 187.5f), TouchLocationState.Pressed, new Vector2(100f, 180f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 195f), TouchLocationState.Moved, new Vector2(110f, 187.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 202.5f), TouchLocationState.Moved, new Vector2(120f, 195f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(140f, 210f), TouchLocationState.Moved, new Vector2(130f, 202.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(150f, 217.5f), TouchLocationState.Moved, new Vector2(140f, 210f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 225f), TouchLocationState.Moved, new Vector2(150f, 217.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(170f, 232.5f), TouchLocationState.Moved, new Vector2(160f, 225f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 240f), TouchLocationState.Moved, new Vector2(170f, 232.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(180f, 240f), TouchLocationState.Moved, new Vector2(180f, 240f)) })
                };
            }
        }
    }
}
