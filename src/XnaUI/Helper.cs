/*
 * Shortcuts that forward the platform scale and item corner radius from PlatformSpec, read again
 * on each access.
 */
using SharedClasses;

namespace XnaUI
{
    public static class Helper
    {
        public static float Scale { get { return PlatformSpec.Scale; } }
        public static float ButtonCornerRadius { get { return PlatformSpec.ItemsCornerRadius; } }
    }
}
