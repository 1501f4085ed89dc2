/*
 * Describes one broken dependency rule between two database objects and formats it as a readable
 * line; ToString needs both objects set.
 */
using RenbeDor.Comparison;

namespace RenbeDor.Dependencies
{
    internal class DependencyRuleViolation : IDependencyRuleViolation
    {
        public string Description { get; set; }

        public IDatabaseObject DependentObject { get; set; }

        public IDatabaseObject Dependency { get; set; }

        public override string ToString()
        {
            return string.Format("{0} depends on {1} ({2})", DependentObject.FullyQualifiedName, Dependency.FullyQualifiedName, Description);
        }
    }
}
