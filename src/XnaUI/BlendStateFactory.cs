/*
 * Holds two custom BlendState objects, built once and shared by every caller, for screen and
 * subtractive compositing.
 */
using Microsoft.Xna.Framework.Graphics;

namespace XnaUI
{
    /// <summary>
    /// The states are shared static instances, so their settings belong here; ReverseSubtract takes
    /// source from destination, and the SourceAlpha factor scales how much is taken away.
    /// </summary>
    public static class BlendStateFactory
    {
        // result = source + destination * (1 - source)
        public static readonly BlendState Screen = new BlendState
        {
            Name = "BlendStateFactory.Screen",
            ColorSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.InverseSourceColor,
            AlphaSourceBlend = Blend.One,
            AlphaDestinationBlend = Blend.InverseSourceAlpha
        };

        // result = destination - source * sourceAlpha (the opposite of BlendState.Additive)
        public static readonly BlendState Subtract = new BlendState
        {
            Name = "BlendStateFactory.Subtract",
            ColorSourceBlend = Blend.SourceAlpha,
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            AlphaSourceBlend = Blend.SourceAlpha,
            AlphaDestinationBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract
        };
    }
}
