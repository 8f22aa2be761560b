/*
 * Three corner choices: One, Both and None, valued 0, 1, 2.
 */
namespace XnaUI
{
    public enum RoundCornerModes
    {
        One,
        Both,
        None
    }
}
