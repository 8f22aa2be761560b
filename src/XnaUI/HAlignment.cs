/*
 * Three horizontal positions, Left, Center and Right, numbered 0 to 2.
 */
namespace XnaUI
{
    public enum HAlignment
    {
        Left,
        Center,
        Right
    }
}
