/*
 * Ten mode values, Null through Settings, numbered 0 to 9.
 */
namespace SharedClasses
{
    public enum PaintModes
    {
        Null,
        None,
        Paint,
        PaintMore,
        Eraser,
        Move,
        MoveLayer,
        WarpLayer,
        Zoom,
        Settings
    }
}
