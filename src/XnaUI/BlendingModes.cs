namespace XnaUI
{
    // One value a pass of Content/Shaders/BlendingModes.glx, in pass order; BlenderComp lists the names and applies Passes[(byte)mode].
    // Overlay is pass 7: BodyComp applies Passes[7] to lay its warp, drawn on 50% gray, over the photo.
    public enum BlendingModes : byte
    {
        Normal,
        Darken,
        Multiply,
        ColorBurn,
        Lighten,
        Screen,
        LinearDodge,
        Overlay,
        SoftLight,
        HardLight,
        Difference,
        Exclusion
    }
}
