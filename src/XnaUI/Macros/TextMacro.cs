/*
 * Provides a fixed, scripted touch sequence through IMacro. LstDemo gives three touch frames and
 * LstHold gives three integers. Both getters build new arrays on every read, so a caller that
 * changes one does not affect later reads.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Vector2 = System.Numerics.Vector2;

namespace XnaUI
{
    public class TextMacro :IMacro
    {
        public int[] LstHold
        {
            get
            {
              // Three values, the last one negative; a new array is returned each time.
              return  new int[]
                {
                1 ,
                2 ,
                -1
                };
            }
        }
        public TouchCollection[] LstDemo
        {
            get
            {
                // The first frame has no touches: an empty collection, not null.
                TouchCollection t1 = new TouchCollection(new TouchLocation[0]);
                // In the second frame, touch id 10000 is Moved at the origin, and its previous
                // state is Pressed at the origin, so the touch is held without moving.
                TouchCollection t2 = new TouchCollection(
                    new TouchLocation[]
                    {
                        new TouchLocation
                        (
                            10000 ,
                            TouchLocationState.Moved ,
                           new Microsoft.Xna.Framework.Vector2(0,0),
                           TouchLocationState.Pressed,
                           new Microsoft.Xna.Framework.Vector2(0,0)
                            
                        )
                    }
                    );



                // The third frame releases two touches: id 0 at (114.5, 135.5), given no
                // previous-location data, and id 10000 at the origin, which ends the touch from
                // the second frame.
                TouchCollection t3 = new TouchCollection(
                   new TouchLocation[]
                   {
                        new TouchLocation
                        (
                               0 ,
                               TouchLocationState.Released,
                              new Microsoft.Xna.Framework.Vector2(114.5f,135.5f)
                               
                        ),

                       new TouchLocation
                        (
                            10000 ,
                            TouchLocationState.Released ,
                           new Microsoft.Xna.Framework.Vector2(0,0),
                           TouchLocationState.Pressed,
                           new Microsoft.Xna.Framework.Vector2(0,0)
                            
                        )
                   }
                   );



                // The frames run in order: empty, held, released.
                TouchCollection[] ret = new TouchCollection[]
                {
                t1 , 
               t2 ,
               t3
                };
                return ret;
            }
        }
    }
}
