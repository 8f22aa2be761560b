/*
 * Scripts one diagonal drag, down and to the right, for finger id 0 as eleven touch snapshots in
 * LstDemo. It also provides LstHold, a 32-entry int sequence whose non-negative values 0 to 10
 * cover exactly those snapshot positions. Every read of either property constructs a new array, so
 * callers never share one instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Tattoo: drags the tattoo over the photo.
    public class TattooMacro : IMacro
    {
        public int[] LstHold
        {
            // The values 0 to 10 rise by one, each used once. There are four -1 entries after 1,
            // then two before each later value, plus one trailing -1. Adding a snapshot to LstDemo
            // without extending this range leaves the new snapshot with no index here.
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // Entry 0 is empty. The press at (160, 220) is followed by eight moves of 5 px
                // right and 5 px down, reaching (200, 260), which is 40 px on each axis. Each
                // Moved entry carries the snapshot before it as its previous values, and the
                // release stays at the final point.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(165f, 225f), TouchLocationState.Pressed, new Vector2(160f, 220f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(170f, 230f), TouchLocationState.Moved, new Vector2(165f, 225f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(175f, 235f), TouchLocationState.Moved, new Vector2(170f, 230f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 240f), TouchLocationState.Moved, new Vector2(175f, 235f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(185f, 245f), TouchLocationState.Moved, new Vector2(180f, 240f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(190f, 250f), TouchLocationState.Moved, new Vector2(185f, 245f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(195f, 255f), TouchLocationState.Moved, new Vector2(190f, 250f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(200f, 260f), TouchLocationState.Moved, new Vector2(195f, 255f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(200f, 260f), TouchLocationState.Moved, new Vector2(200f, 260f)) })
                };
            }
        }
    }
}
