/*
 * Byte-backed categories for grouping compared objects; Max comes last, so its value 4 equals the
 * count of real categories.
 */
namespace ZalriLio.SQLCompare.Engine
{
    public enum GroupingBars : byte
    {
        OnlyInOne = 0,
        OnlyInTwo,
        Different,
        Identical,

        Max
    }
}
