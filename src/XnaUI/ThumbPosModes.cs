/*
 * Declares an enumeration with a single value, R2dHeight, for thumb positioning.
 */
namespace XnaUI
{
    public enum ThumbPosModes
    {
        R2dHeight
    }
}
