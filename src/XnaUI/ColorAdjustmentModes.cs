/*
 * Four values, Color, Rgb, Hue and GrayScale, numbered 0 to 3.
 */
namespace XnaUI
{
    public enum ColorAdjustmentModes
    {
        Color,
        Rgb,
        Hue,
        GrayScale
    }
}
