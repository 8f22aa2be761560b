/*
 * Four values, Null, Brush, Add and Remove, numbered 0 to 3.
 */
namespace XnaUI
{
    public enum BrushModes
    {
        Null,
        Brush,
        Add,
        Remove
    }
}
