/*
 * Reports whether a difference's object is the Dependency of any rule violation; a null violation
 * list gives false.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Dependencies;

namespace RenbeDor.SqlCompare
{
    public static class DifferenceRuleValidator
    {
        public static bool IsBoundToDependentObjects(IDatabaseDifference diff, IEnumerable<IDependencyRuleViolation> dependencyRuleViolations)
        {
            if (dependencyRuleViolations == null)
            {
                return false;
            }
            // ObjectIn1 is preferred; ObjectIn2 is used when ObjectIn1 is null, as for an object
            // present only on the second side.
            IDatabaseObject dbObject = diff.ObjectIn1 ?? diff.ObjectIn2;
            // An empty violation list gives false, since Any finds no match.
            return dependencyRuleViolations.Any(violation => violation.Dependency.Equals(dbObject));
        }
    }
}
