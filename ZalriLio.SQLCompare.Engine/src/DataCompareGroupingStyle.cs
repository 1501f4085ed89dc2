/*
 * Names the two ways of grouping rows in a data comparison.
 */
namespace ZalriLio.SQLCompare.Engine
{
    public enum DataCompareGroupingStyle
    {
        Comparison,
        Flat
    }
}
