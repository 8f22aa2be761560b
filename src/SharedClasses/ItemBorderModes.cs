/*
 * Three border options, Item, Full and Horizantal, numbered 0 to 2.
 */
namespace SharedClasses
{
    public enum ItemBorderModes
    {
        Item,
        Full,
        Horizantal
    }
}
