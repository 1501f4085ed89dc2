/*
 * Names the three ways of grouping compared objects: by comparison result, by object type, or
 * flat.
 */
namespace ZalriLio.SQLCompare.Engine
{
    public enum GroupingStyle
    {
        Comparison,
        ObjectType,
        Flat
    }
}
