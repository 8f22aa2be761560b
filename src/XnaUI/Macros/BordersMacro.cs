/*
 * Describes one single-finger drag as fixed data and has no logic or state of its own. LstDemo
 * holds eleven touch frames for touch id 0. They are an empty frame, a press at (60, 522.5), eight
 * moves along that same row, and a release at (140, 522.5). The non-negative entries of LstHold
 * run 0 through 10, which matches those eleven frames. Both getters build new arrays on every
 * read, so changing a returned array does not change the next one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Borders: drags the border colour slider to the right.
    public class BordersMacro : IMacro
    {
        /// <summary>
        /// Each index from 0 to 10 appears once, in ascending order, with -1 entries between them.
        /// There are four -1 entries after 1, two after each of 2 to 9, and one closing entry after
        /// 10, so the array has 32 entries.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The press starts at x = 60 and each move adds 10, so eight moves reach 140, a
                // travel of 80 units. Each Moved or Released entry stores the frame before it as
                // its previous state and position, which keeps the chain consistent.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(60f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(70f, 522.5f), TouchLocationState.Pressed, new Vector2(60f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(80f, 522.5f), TouchLocationState.Moved, new Vector2(70f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(90f, 522.5f), TouchLocationState.Moved, new Vector2(80f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(100f, 522.5f), TouchLocationState.Moved, new Vector2(90f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(110f, 522.5f), TouchLocationState.Moved, new Vector2(100f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 522.5f), TouchLocationState.Moved, new Vector2(110f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(130f, 522.5f), TouchLocationState.Moved, new Vector2(120f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(140f, 522.5f), TouchLocationState.Moved, new Vector2(130f, 522.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(140f, 522.5f), TouchLocationState.Moved, new Vector2(140f, 522.5f)) })
                };
            }
        }
    }
}
