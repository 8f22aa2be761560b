/*
 * Six rotation modes, Static through PointToPoint, valued 0 to 5.
 */
namespace XnaUI
{
    public enum RotationModes
    {
        Static,
        Random,
        Animated,
        Increase,
        Decrease,
        PointToPoint
    }
}
