/*
 * Six scale modes, Static through PointToPoint, with values 0 to 5.
 */
namespace XnaUI
{
    public enum ScaleModes
    {
        Static,
        Random,
        Animated,
        Increase,
        Decrease,
        PointToPoint
    }
}
