/*
 * Holds a fixed RGB triple and converts it to hue, saturation and brightness through
 * Extensions.ToHsb.
 */
using SharedClasses;

namespace XnaUI
{
    public class RGBColor
    {
        public int R { get; private set; }
        public int G { get; private set; }
        public int B { get; private set; }

        /// <summary>
        /// Components are stored unchecked and cannot change after construction.
        /// </summary>
        public RGBColor(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Hue, saturation and brightness, each 0 - 1f.
        /// </summary>
        public float[] ToHsb()
        {
            return Extensions.ToHsb(R, G, B);
        }
    }
}
