/*
 * Supplies a scripted sequence of touch frames and a three-entry integer array through the IMacro
 * properties. Each property builds a new array on every read, so a caller that changes one cannot
 * affect later reads.
 */
using System;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace XnaUI
{
    public class SquareFitMacro : IMacro
    {
        /// <summary>
        /// Has three entries, as many as LstDemo has frames.
        /// </summary>
        public int[] LstHold { get => new int[] { 1, 2, -1 }; }

        /// <summary>
        /// The frames run from no touch, to touch 10_000 moving at the origin after a press, to
        /// that touch released together with a second touch, id 0. The second touch is released at
        /// (114.5, 135.5) and has no previous state or position given.
        /// </summary>
        public TouchCollection[] LstDemo =>
        [
            // 0) no touch
            new TouchCollection(Array.Empty<TouchLocation>()),
            // 1) moved after press
            new TouchCollection
            ([
                new TouchLocation(
                    id:               10_000,
                    state:            TouchLocationState.Moved,
                    position:         new Vector2(0,0),
                    previousState:    TouchLocationState.Pressed,
                    previousPosition: new Vector2(0, 0)
                )
            ]),
            // 2) released
            new TouchCollection
            ([
                new TouchLocation(
                    id:        0,
                    state:     TouchLocationState.Released,
                    position:  new Vector2(114.5f, 135.5f)
                ),
                new TouchLocation(
                    id:               10_000,
                    state:            TouchLocationState.Released,
                    position:         new Vector2(0, 0),
                    previousState:    TouchLocationState.Pressed,
                    previousPosition: new Vector2(0, 0)
                )
            ]),
        ];
    }
}
