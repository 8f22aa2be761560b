namespace XnaUI
{
    // Vibrance: drags the Vibrance slider to the right, with the same touches as HueMacro (its slider stands in the same place).
    public class VibranceMacro : HueMacro
    {
    }
}
