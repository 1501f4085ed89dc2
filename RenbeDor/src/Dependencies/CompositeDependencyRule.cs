/*
 * Combines several dependency rules into one, so a single check returns the violations of every
 * added rule.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;

namespace RenbeDor.Dependencies
{
    public class CompositeDependencyRule : IDependencyRule
    {
        private readonly IList<IDependencyRule> _rules = new List<IDependencyRule>();

        public void AddRule(IDependencyRule rule) {
            _rules.Add(rule);
        }

        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies)
        {
            // Evaluated lazily: the rules run in the order they were added, and only when the
            // result is enumerated.
            return _rules.SelectMany(rule => rule.GetRuleViolations(dependentObject, dependencies));
        }
    }
}
