/*
 * Holds one fixed single-finger stroke as data, with no logic. LstDemo has eleven frames for touch
 * id 0: an empty frame, a press at (90, 320), eight moves, and a release at (230, 120). LstHold
 * names the frame indices 0 to 10 in ascending order, with -1 padding between them. Every read of
 * either property builds new arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Bubble: blows bubbles along a stroke.
    public class BubbleMacro : IMacro
    {
        /// <summary>
        /// The array has 32 entries: four -1 entries after index 1, two after each of indices 2 to
        /// 9, and one after index 10.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Each step adds 17.5 to x and subtracts 25 from y. Screen y grows downward in
                // XNA, so the stroke rises to the right, covering (140, -200) in eight steps. Each
                // Moved and Released entry also records the previous frame's state and position.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(90f, 320f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(107.5f, 295f), TouchLocationState.Pressed, new Vector2(90f, 320f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(125f, 270f), TouchLocationState.Moved, new Vector2(107.5f, 295f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(142.5f, 245f), TouchLocationState.Moved, new Vector2(125f, 270f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 220f), TouchLocationState.Moved, new Vector2(142.5f, 245f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(177.5f, 195f), TouchLocationState.Moved, new Vector2(160f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(195f, 170f), TouchLocationState.Moved, new Vector2(177.5f, 195f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(212.5f, 145f), TouchLocationState.Moved, new Vector2(195f, 170f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(230f, 120f), TouchLocationState.Moved, new Vector2(212.5f, 145f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(230f, 120f), TouchLocationState.Moved, new Vector2(230f, 120f)) })
                };
            }
        }
    }
}
