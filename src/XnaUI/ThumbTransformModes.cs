/*
 * Declares an enumeration of three thumb transform modes: Left, Center and Right.
 */
namespace XnaUI
{
    public enum ThumbTransformModes
    {
        Left,
        Center,
        Right
    }
}
