/*
 * Provides a touch replay as two linked arrays. LstDemo tracks contact id 0 through an empty
 * snapshot, a press at (90, 140), eight moves and a release at (160, 280). LstHold names snapshot
 * indices 0 to 10 in ascending order, with -1 entries between them. Each read builds new arrays.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Mask: brushes the mask over the photo.
    public class MaskMacro : IMacro
    {
        /// <summary>
        /// Values other than -1 are LstDemo indices. Four -1 entries come after index 1, and two
        /// come after each of 2 to 9.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The stroke first runs right along y 140 in steps of about 37.1, reaching (201.2,
                // 140). It turns at (226.3, 147.4), then heads down and left to (160, 280) in
                // steps of about 16.6 left and 33.1 down. The release keeps the last point.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(90f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(127.1f, 140f), TouchLocationState.Pressed, new Vector2(90f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(164.1f, 140f), TouchLocationState.Moved, new Vector2(127.1f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(201.2f, 140f), TouchLocationState.Moved, new Vector2(164.1f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(226.3f, 147.4f), TouchLocationState.Moved, new Vector2(201.2f, 140f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(209.7f, 180.5f), TouchLocationState.Moved, new Vector2(226.3f, 147.4f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(193.2f, 213.7f), TouchLocationState.Moved, new Vector2(209.7f, 180.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(176.6f, 246.8f), TouchLocationState.Moved, new Vector2(193.2f, 213.7f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 280f), TouchLocationState.Moved, new Vector2(176.6f, 246.8f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(160f, 280f), TouchLocationState.Moved, new Vector2(160f, 280f)) })
                };
            }
        }
    }
}
