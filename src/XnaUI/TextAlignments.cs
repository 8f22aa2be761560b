/*
 * Left, Center and Right are 0, 1, 2; cast to int for platform text.
 */
namespace XnaUI
{
    public enum TextAlignments
    {
        Left,
        Center,
        Right
    }
}
