namespace XnaUI
{
    // Highlights Shadows: drags the Highlights slider to the right, with the same touches as BrightnessContrastMacro (its slider stands in the same place).
    public class HighLightShadowsMacro : BrightnessContrastMacro
    {
    }
}
