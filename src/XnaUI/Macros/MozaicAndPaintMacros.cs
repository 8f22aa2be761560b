/*
 * Two macros supply identical scripted touch input. Each gives three touch frames plus a
 * three-entry integer array, and builds both anew on every property read, so a caller that edits a
 * returned array cannot affect later reads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
namespace XnaUI
{
    public class MozaicMacro : IMacro
    {

        /// <summary>
        /// Has three entries, the same count as the frames in LstDemo.
        /// </summary>
        public int[] LstHold
        {
            get
            {
                return new int[] {1 , 2, -1};
            }
        }

        /// <summary>
        /// Frame order: first no touches, then touch 10000 moving at the origin after a press, then
        /// touch 0 and touch 10000 both released in the same frame.
        /// </summary>
        public TouchCollection[] LstDemo
        {
            get
            {
                return new TouchCollection[]  {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] {
                        new TouchLocation(10000 , TouchLocationState.Moved , new Vector2(0 , 0)  , TouchLocationState.Pressed , new Vector2(0 , 0))
                    }),
                    new TouchCollection(new TouchLocation[] {
                        new TouchLocation(0 , TouchLocationState.Released , new Vector2(114.5f , 135.5f)),
                        new TouchLocation(10000 , TouchLocationState.Released , new Vector2(0, 0)  , TouchLocationState.Pressed , new Vector2(0 , 0))
                    })
                };
            }
        }
    }
    public class PaintMacro : IMacro
    {
        /// <summary>
        /// Same values as MozaicMacro.LstHold, but kept separately, so editing one class's data
        /// leaves the other unchanged.
        /// </summary>
        public int[] LstHold
        {
            get
            {
                return new int[] {1, 2, -1};
            }
        }

        /// <summary>
        /// Repeats MozaicMacro.LstDemo frame for frame.
        /// </summary>
        public TouchCollection[] LstDemo
        {
            get
            {
                return new TouchCollection[]  {
                    new TouchCollection(new TouchLocation[0]),
                    new TouchCollection(new TouchLocation[] {
                        new TouchLocation(10000 , TouchLocationState.Moved , new Vector2(0 , 0)  , TouchLocationState.Pressed , new Vector2(0 , 0))
                    }),
                    new TouchCollection(new TouchLocation[] {
                        new TouchLocation(0 , TouchLocationState.Released , new Vector2(114.5f , 135.5f)),
                        new TouchLocation(10000 , TouchLocationState.Released , new Vector2(0, 0)  , TouchLocationState.Pressed , new Vector2(0 , 0))
                    })
                };
            }
        }
    }
}
