/*
 * Flags each dependency of an object that belongs to a fixed set of schema-bound objects,
 * producing one violation per such dependency.
 */
using System.Collections.Generic;
using RenbeDor.Comparison;

namespace RenbeDor.Dependencies
{
    public class SchemaBoundDependencyRule : IDependencyRule
    {
        private readonly HashSet<IDatabaseObject> _schemaBoundObjectSet;

        public SchemaBoundDependencyRule(IEnumerable<IDatabaseObject> getSchemaBoundObjects)
        {
            // Copies the input into a hash set once for constant-time lookups; membership uses the
            // objects' own equality and hash code.
            _schemaBoundObjectSet = new HashSet<IDatabaseObject>(getSchemaBoundObjects);
        }

        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject,
            IEnumerable<IDatabaseObject> dependencies)
        {
            // Yields lazily, so nothing is checked until enumeration, and a dependency listed
            // twice yields two violations.
            foreach (var dependency in dependencies)
            {
                if(!_schemaBoundObjectSet.Contains(dependency)) continue;
                yield return new DependencyRuleViolation
                {
                    DependentObject = dependentObject,
                    Dependency = dependency,
                    Description = "dependency is schemabound"
                };
            }
        }
    }
}
