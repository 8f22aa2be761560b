/*
 * Supplies a fixed macro description: a list of hold values and a three-frame sequence of touch
 * collections, both rebuilt as new arrays on every property read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace XnaUI
{
    /*
           Crop Macro:
     *      Hold down Left & Right Mouse Buttons
             Drag mouse while holding down buttons
             Release Left & Right Mouse Buttons
     */
    public class CropMacro : IMacro
    {
        public int[] LstHold
        {
            // A new array is allocated on each read, so a caller that changes its copy does not
            // affect later reads.
            get { return new[] { 1, 2, -1 }; }
        }

        public TouchCollection[] LstDemo
        {
            get
            {
                // The frames run in order: no touches, then touch 10000 moved with a pressed
                // previous state at the origin, then touch 0 released at (114.5, 135.5) together
                // with touch 10000 released.
                var lstTouch = new TouchCollection[]
                {
                    new TouchCollection(new TouchLocation[] {}),
                    new TouchCollection(new TouchLocation[]
                    {
                        new TouchLocation(10000, TouchLocationState.Moved, new Vector2(0, 0), TouchLocationState.Pressed, new Vector2(0, 0))
                    }),
                    new TouchCollection(new TouchLocation[]
                    {
                        new TouchLocation(0, TouchLocationState.Released, new Vector2(114.5f, 135.5f)),
                        new TouchLocation(10000, TouchLocationState.Released, new Vector2(0, 0), TouchLocationState.Pressed, new Vector2(0, 0))                        
                    })                   
                };

                return lstTouch;
            }
        }
    }
}
