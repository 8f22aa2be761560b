/*
 * Encodes a fixed one-finger drag as data, without state. LstDemo provides eleven frames for touch
 * id 0: an empty frame, a press at (160, 493.5), eight moves to the right on y = 493.5, and a
 * release at (215, 493.5). LstHold holds the indices 0 to 10 of those frames in order, separated
 * by -1 entries. The getters create new arrays each time they are read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace XnaUI
{
    // Channel Mixer: drags the red ruler to the right.
    public class ChannelMixerMacro : IMacro
    {
        /// <summary>
        /// There are 32 entries. Index 1 is followed by four -1 entries, indices 2 to 9 by two
        /// each, and index 10 by one.
        /// </summary>
        public int[] LstHold
        {
            get { return new int[] { 0, 1, -1, -1, -1, -1, 2, -1, -1, 3, -1, -1, 4, -1, -1, 5, -1, -1, 6, -1, -1, 7, -1, -1, 8, -1, -1, 9, -1, -1, 10, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The 55 units from 160 to 215 are split into eight steps of 6.875. These are
                // written to one decimal (166.9, 173.8, 180.6, 187.5), so the gaps alternate
                // between about 6.8 and 6.9. Every entry after the press carries the prior frame
                // as its previous state and position.
                return new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Pressed, new Vector2(160f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(166.9f, 493.5f), TouchLocationState.Pressed, new Vector2(160f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(173.8f, 493.5f), TouchLocationState.Moved, new Vector2(166.9f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(180.6f, 493.5f), TouchLocationState.Moved, new Vector2(173.8f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(187.5f, 493.5f), TouchLocationState.Moved, new Vector2(180.6f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(194.4f, 493.5f), TouchLocationState.Moved, new Vector2(187.5f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(201.2f, 493.5f), TouchLocationState.Moved, new Vector2(194.4f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(208.1f, 493.5f), TouchLocationState.Moved, new Vector2(201.2f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Moved, new Vector2(215f, 493.5f), TouchLocationState.Moved, new Vector2(208.1f, 493.5f)) }),
                    new TouchCollection(new TouchLocation[] { new TouchLocation(0, TouchLocationState.Released, new Vector2(215f, 493.5f), TouchLocationState.Moved, new Vector2(215f, 493.5f)) })
                };
            }
        }
    }
}
