/*
 * Four values, Manual, None, Near and OnlyAnimationNear, numbered 0 to 3.
 */
namespace SharedClasses
{
    public enum SliderSelectModes
    {
        Manual,
        None,
        Near,
        OnlyAnimationNear
    }
}
