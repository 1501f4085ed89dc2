/*
 * Adds ScriptObject to ITSqlObject values by handing the object and options to
 * SqlCompareTSqlObjectExtensions.ScriptObject.
 */
using RenbeDor.Comparison.SqlCompare;

namespace RenbeDor.Comparison.Facade
{
    public static class ItSqlObjectExtensions
    {
        public static IRegions ScriptObject(this ITSqlObject databaseObject, IComparisonOptions options)
        {
            return SqlCompareTSqlObjectExtensions.ScriptObject(databaseObject, options);
        }
    }
}
