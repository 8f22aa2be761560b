/*
 * Supplies a scripted one-finger stroke as a series of TouchCollection frames, together with an
 * index list that names each frame once in order. Both getters build fresh arrays on every call,
 * so callers can change what they receive without affecting later reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Blender: brushes the blended picture over the photo.
    public class BlenderMacro : IMacro
    {
        /// <summary>
        /// Indices 0 through 10 appear once each, in ascending order, matching the 11 frames of
        /// LstDemo; four -1 entries follow index 1, two separate each later pair, and one ends the
        /// list.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Frame 0 has no touch. The finger presses at (80, 130), moves right in steps of
                // 43.5 to x 210.5, bends down-left in five steps to (160, 300), and releases
                // there. Each moving frame carries the previous frame's position as its previous
                // location, so TryGetPreviousLocation returns the last point.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(80f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(123.5f, 130f), TouchLocationState.Pressed, new Vector2(80f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(167f, 130f), TouchLocationState.Moved, new Vector2(123.5f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(210.5f, 130f), TouchLocationState.Moved, new Vector2(167f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(234.1f, 142.6f), TouchLocationState.Moved, new Vector2(210.5f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(215.5f, 182f), TouchLocationState.Moved, new Vector2(234.1f, 142.6f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(197f, 221.3f), TouchLocationState.Moved, new Vector2(215.5f, 182f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(178.5f, 260.7f), TouchLocationState.Moved, new Vector2(197f, 221.3f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 300f), TouchLocationState.Moved, new Vector2(178.5f, 260.7f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(160f, 300f), TouchLocationState.Moved, new Vector2(160f, 300f)) })
                };
            }
        }
    }
}
