/*
 * Converts between XNA Color and other colour forms: HSV with hue in degrees to Color, RGB to
 * hue/saturation/brightness fractions, and Color to and from a packed 0xAARRGGBB int or an RGB
 * byte triple. Every method is static and keeps no state.
 */
using System;
using Microsoft.Xna.Framework;

namespace SharedClasses
{
    public static class Extensions
    {
        #region Color
        /// <summary>
        /// <para>hue = 0 - 360</para>
        /// <para>saturation = 0 - 1</para>
        /// <para>value = 0 - 1</para>
        /// </summary>
        public static Color ColorFromHSV(double hue, double saturation, double value)
        {
            // hi picks one of six 60-degree sectors and f is the position inside it; hue 360 wraps
            // to sector 0, while a negative hue gives a negative remainder and falls to the
            // default branch.
            int hi = Convert.ToInt32(Math.Floor(hue / 60)) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);

            // Convert.ToInt32 rounds halves to even: hue 90, saturation 1, value 1 gives hi 1, f
            // 0.5, q = t = 127.5 → 128, so case 1 returns (128, 255, 0).
            value = value * 255;
            int v = Convert.ToInt32(value);
            int p = Convert.ToInt32(value * (1 - saturation));
            int q = Convert.ToInt32(value * (1 - f * saturation));
            int t = Convert.ToInt32(value * (1 - (1 - f) * saturation));

            switch (hi)
            {
                case 0: return new Color(v, t, p);
                case 1: return new Color(q, v, p);
                case 2: return new Color(p, v, t);
                case 3: return new Color(p, q, v);
                case 4: return new Color(t, p, v);
                default: return new Color(v, p, q);
            }
        }

        /// <summary>
        /// Hue, saturation and brightness, each 0 - 1f.
        /// </summary>
        public static float[] ToHsb(this Color color)
        {
            return ToHsb(color.R, color.G, color.B);
        }

        /// <summary>
        /// Hue comes from which channel is largest and the spread delta, then is divided by 6 and
        /// wrapped into 0..1: (255, 0, 128) gives delta 255, hue -128/255 = -0.502, /6 = -0.084, +1
        /// = 0.916, saturation 1, brightness 1. Grey keeps hue 0 and black keeps saturation 0, so
        /// nothing divides by zero.
        /// </summary>
        public static float[] ToHsb(int r, int g, int b)
        {
            int max = Math.Max(r, Math.Max(g, b));
            int min = Math.Min(r, Math.Min(g, b));
            float delta = max - min;

            float hue = 0;
            if (delta > 0)
            {
                if (max == r)
                    hue = (g - b) / delta;
                else if (max == g)
                    hue = 2 + (b - r) / delta;
                else
                    hue = 4 + (r - g) / delta;
                hue /= 6;
                if (hue < 0)
                    hue += 1;
            }
            float saturation = max == 0 ? 0 : delta / max;
            return new float[] { hue, saturation, max / 255f };
        }

        // Colours as int: 0xAARRGGBB.
        public static int Color_ToInt(this Color color)
        {
            // A lands in the sign bit, so an alpha of 128 or more gives a negative int; ToColor
            // masks each byte back out, so the round trip still holds.
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        public static Color ToColor(this int color)
        {
            return new Color((color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF, (color >> 24) & 0xFF);
        }

        /// <summary>
        /// { R, G, B }
        /// </summary>
        public static byte[] ToByteArray(this int color)
        {
            // Alpha is dropped and each cast keeps only the low eight bits of the shifted value.
            return new byte[] { (byte)(color >> 16), (byte)(color >> 8), (byte)color };
        }
        #endregion
    }
}
