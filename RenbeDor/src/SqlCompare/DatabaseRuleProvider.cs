/*
 * Combines a table-function dependency rule and a schema-bound dependency rule into one composite
 * rule. The schema-bound rule is given the database's schema-bound objects, read once when the
 * rule is built.
 */
using System.Collections.Generic;
using RenbeDor.Comparison;
using RenbeDor.Dependencies;

namespace RenbeDor.SqlCompare
{
    public static class DatabaseRuleProvider
    {
        public static IDependencyRule CreateCombinedRule(IDatabase database)
        {
            var combinedRules = new CompositeDependencyRule();
            combinedRules.AddRule(new TableFunctionDependencyRule());

            IEnumerable<IDatabaseObject> schemaBoundObjects = database.GetSchemaBoundObjects();
            combinedRules.AddRule(new SchemaBoundDependencyRule(schemaBoundObjects));

            return combinedRules;
        }
    }
}
