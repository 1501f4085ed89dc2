/*
 * Pairs a dependent object with the dependency that breaks a rule.
 */
using RenbeDor.Comparison;

namespace RenbeDor.Dependencies
{
    public interface IDependencyRuleViolation
    {
        IDatabaseObject DependentObject { get; }
        IDatabaseObject Dependency { get; }
    }
}
