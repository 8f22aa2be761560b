/*
 * Two values, Center and Zero, numbered 0 and 1.
 */
namespace SharedClasses
{
    public enum SliderTransformModes
    {
        Center,
        Zero
    }
}
