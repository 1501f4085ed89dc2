/*
 * Flags tables that depend on functions, producing one violation per function dependency; objects
 * that are not tables never produce violations.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;

namespace RenbeDor.Dependencies
{
    public class TableFunctionDependencyRule : IDependencyRule
    {
        public IEnumerable<IDependencyRuleViolation> GetRuleViolations(IDatabaseObject dependentObject, IEnumerable<IDatabaseObject> dependencies)
        {
            if (dependentObject.Type != DatabaseObjectType.Table)
            {
                yield break;
            }

            // Only Function dependencies count. For example, a table depending on a view and two
            // functions gives two violations.
            foreach (var dependency in dependencies.Where(o => o.Type == DatabaseObjectType.Function))
            {
                yield return new DependencyRuleViolation
                {
                    DependentObject = dependentObject,
                    Dependency = dependency,
                    Description = "Table depends on function"
                };
            }
        }
    }
}
