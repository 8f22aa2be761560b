/*
 * Holds an aspect ratio, its inverted value, a description and an invert-support flag as settable
 * properties seeded from the primary constructor.
 */
namespace XnaUI;

public class AspectRatioViewModel
    (float AspectRatio, float AspectRatioInverted, string Description, bool InvertSupported)
{
    public float AspectRatio { get; set; } = AspectRatio;
    /// <summary>
    /// Stored as passed in; nothing here computes it from AspectRatio or keeps the two consistent.
    /// </summary>
    public float AspectRatioInverted { get; set; } = AspectRatioInverted;
    public string Description { get; set; } = Description;
    public bool InvertSupported { get; set; } = InvertSupported;
}
