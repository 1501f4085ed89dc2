/*
 * Extension method that applies a dependency rule to a database's depends-on relationships. The
 * database's top-level object map is passed to DependencyProvider to build a lookup. Then, for
 * each key, the rule is asked for violations against that key's grouped objects, and each
 * violation is yielded.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Dependencies;

namespace RenbeDor.SqlCompare
{
    public static class DatabaseRuleValidator
    {
        /// <summary>
        /// As an iterator, nothing runs until enumeration starts, and each new enumeration rebuilds
        /// the map and lookup.
        /// </summary>
        public static IEnumerable<IDependencyRuleViolation> FindRuleViolations(this IDatabase database, IDependencyRule rule)
        {
            var topLevelObjectMap = database.GetObjectMap();
            var lookup = DependencyProvider.GetDependsOnRelationships(database, topLevelObjectMap);

            foreach (var group in lookup)
            {
                IEnumerable<IDatabaseObject> dependents = group.AsEnumerable();
                // The key is passed with its whole group so the rule sees all related objects at
                // once.
                List<IDependencyRuleViolation> violations = rule.GetRuleViolations(group.Key, dependents).ToList();

                foreach (IDependencyRuleViolation violation in violations)
                {
                    yield return violation;
                }
            }
        }
    }
}
