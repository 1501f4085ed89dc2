using RenbeDor.Comparison;
using RenbeDor.Comparison.SqlCompare;

namespace RenbeDor.Comparison.Facade
{
    /// <summary>
    /// Forwards to the SqlCompare extension so callers don't reference that engine directly.
    /// </summary>
    public static class ITSqlObjectExtensions
    {
        public static IRegions ScriptObject(this ITSqlObject databaseObject, IComparisonOptions options)
        {
            return SqlCompareTSqlObjectExtensions.ScriptObject(databaseObject, options);
        }
    }
}
