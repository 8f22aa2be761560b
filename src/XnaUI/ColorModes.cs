/*
 * Six values, Static through DecreaseHue, numbered 0 to 5.
 */
namespace XnaUI
{
    public enum ColorModes
    {
        Static,
        Random,
        AnimatedHue,
        AnimatedRGB,
        IncreaseHue,
        DecreaseHue
    }
}
