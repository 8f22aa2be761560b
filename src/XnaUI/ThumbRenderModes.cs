/*
 * Declares an enumeration of two thumb rendering modes, Shader and File.
 */
namespace XnaUI
{
    public enum ThumbRenderModes
    {
        Shader,
        File
    }
}
