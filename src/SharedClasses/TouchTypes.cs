/*
 * Single-member enum whose only value, Touch, equals 0.
 */
namespace SharedClasses
{
    public enum TouchTypes
    {
        Touch
    }
}
