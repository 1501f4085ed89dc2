/*
 * Decides whether a database object is excluded by a list of type-plus-pattern rules. A rule
 * applies only when its object type equals the given type, ignoring case, and its regex matches
 * the qualified name. The first match returns true, and an empty list gives false.
 */
using System.Collections.Generic;

namespace RenbeDor.PendingChanges
{
    public static class ExcludedDatabaseObjectRegexEvaluator
    {
        public static bool DoesObjectMatchAnyInRegex(IEnumerable<Entities.DatabaseObjectRegexItem> objectRegexList,
                                                     string objectType, string sqlQualifiedObjectName)
        {
            foreach (var regexItem in objectRegexList)
            {
                if (objectType.Equals(regexItem.SqlObjectType, System.StringComparison.OrdinalIgnoreCase) &&
                    regexItem.SqlObjectRegEx.IsMatch(sqlQualifiedObjectName))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
