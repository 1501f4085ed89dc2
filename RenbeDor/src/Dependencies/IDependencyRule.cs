/*
 * Contract for a rule that checks one object against its dependencies and yields any violations.
 */
using System.Collections.Generic;

using RenbeDor.Comparison;

namespace RenbeDor.Dependencies
{
    public interface IDependencyRule
    {
        IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies);
    }
}
