/*
 * Two values, Circle and Rectangle, numbered 0 and 1.
 */
namespace XnaUI
{
    public enum FrameTypes
    {
        Circle,
        Rectangle
    }
}
