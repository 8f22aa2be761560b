/*
 * Seventeen values, Null through RotateByRangeTouch, numbered 0 to 16; Null is 0, the default for
 * an unset field.
 */
namespace XnaUI
{
    public enum DragModes
    {
        Null,
        Texture,
        Text,
        LT,
        RT,
        LB,
        RB,
        LC,
        RC,
        Rotator,
        Scale,
        LeftTopScaleRotate,
        RightTopScaleRotate,
        LeftBottomScaleRotate,
        RightBottomScaleRotate,
        PositionByRangeTouch,
        RotateByRangeTouch
    }
}
