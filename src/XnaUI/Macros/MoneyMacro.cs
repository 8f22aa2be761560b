/*
 * Packages a straight diagonal drag for playback. LstDemo steps touch id 0 from an empty snapshot
 * through a press at (80, 80), eight moves and a release at (240, 180). LstHold orders indices 0
 * to 10 of those snapshots, separated by -1 values. Fresh arrays are returned on every read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Money: drops money along a stroke.
    public class MoneyMacro : IMacro
    {
        /// <summary>
        /// Each index from 0 to 10 occurs once, in order, matching LstDemo's eleven entries. A
        /// longer script would need more indices here.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // x rises 20 and y rises 12.5 per move, so the eight moves span 160 by 100. Each
                // move's previous point is the point of the entry before, starting from the
                // Pressed state. The release repeats (240, 180), with Moved as its previous state.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(80f, 80f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(100f, 92.5f), TouchLocationState.Pressed, new Vector2(80f, 80f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(120f, 105f), TouchLocationState.Moved, new Vector2(100f, 92.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(140f, 117.5f), TouchLocationState.Moved, new Vector2(120f, 105f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(160f, 130f), TouchLocationState.Moved, new Vector2(140f, 117.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180f, 142.5f), TouchLocationState.Moved, new Vector2(160f, 130f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(200f, 155f), TouchLocationState.Moved, new Vector2(180f, 142.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(220f, 167.5f), TouchLocationState.Moved, new Vector2(200f, 155f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(240f, 180f), TouchLocationState.Moved, new Vector2(220f, 167.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(240f, 180f), TouchLocationState.Moved, new Vector2(240f, 180f)) })
                };
            }
        }
    }
}
