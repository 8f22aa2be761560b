/*
 * Three vertical placements, Top, Center and Bottom, numbered 0 to 2.
 */
namespace SharedClasses
{
    public enum AlignmentModes
    {
        Top,
        Center,
        Bottom
    }
}
