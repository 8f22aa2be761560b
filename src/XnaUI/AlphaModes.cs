/*
 * Five values, Static, Random, Animated, Increase and Decrease, numbered 0 to 4.
 */
namespace XnaUI
{
    public enum AlphaModes
    {
        Static,
        Random,
        Animated,
        Increase,
        Decrease
    }
}
