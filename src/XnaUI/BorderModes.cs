/*
 * Two values, Single and All, numbered 0 and 1.
 */
namespace XnaUI
{
    public enum BorderModes
    {
        Single,
        All
    }
}
