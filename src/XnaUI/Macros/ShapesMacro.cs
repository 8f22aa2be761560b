/*
 * Carries a canned one-finger stroke. LstDemo is eleven touch snapshots for id 0: an empty one, a
 * press at (70, 140), eight moves and a release at (250, 140). LstHold lists their indices 0 to 10
 * in order, with -1 entries between. Only index positions link the two arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Shapes: scatters shapes along a stroke.
    public class ShapesMacro : IMacro
    {
        /// <summary>
        /// The first gap, after index 1, holds four -1 entries. Later gaps hold two, and one -1
        /// closes the list.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The stroke is a V. x gains 22.5 per move from 70 to 250. y gains 30 per move to
                // 260 at entry 5, then loses 30 per move back to 140. Each previous position
                // repeats the entry before, and the release keeps (250, 140).
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(70f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(92.5f, 170f), TouchLocationState.Pressed, new Vector2(70f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(115f, 200f), TouchLocationState.Moved, new Vector2(92.5f, 170f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(137.5f, 230f), TouchLocationState.Moved, new Vector2(115f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 260f), TouchLocationState.Moved, new Vector2(137.5f, 230f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(182.5f, 230f), TouchLocationState.Moved, new Vector2(160f, 260f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(205f, 200f), TouchLocationState.Moved, new Vector2(182.5f, 230f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(227.5f, 170f), TouchLocationState.Moved, new Vector2(205f, 200f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(250f, 140f), TouchLocationState.Moved, new Vector2(227.5f, 170f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(250f, 140f), TouchLocationState.Moved, new Vector2(250f, 140f)) })
                };
            }
        }
    }
}
