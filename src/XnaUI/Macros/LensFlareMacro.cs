namespace XnaUI
{
    // Lens Flare: drags the opacity slider to the left, with the same touches as FiltersMacro (its slider stands in the same place).
    public class LensFlareMacro : FiltersMacro
    {
    }
}
