using RenbeDor.Comparison.SqlCompare;

namespace RenbeDor.Comparison.Facade
{
    public static class ItSqlObjectExtensions
    {
        /// <summary>
        /// Forwards to the SqlCompare implementation, so callers depend only on this namespace.
        /// </summary>
        public static IRegions ScriptObject(this ITSqlObject databaseObject, IComparisonOptions options)
        {
            return SqlCompareTSqlObjectExtensions.ScriptObject(databaseObject, options);
        }
    }
}
