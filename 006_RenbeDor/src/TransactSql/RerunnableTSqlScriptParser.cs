using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Microsoft.Build.Framework;
using RenbeDor.Entities;
using RenbeDor.Properties;

namespace RenbeDor.TransactSql
{
    public static class RerunnableTSqlScriptParser
    {
        /// <summary>
        /// Identifies the first statement in the supplied script,
        /// skipping any SET predicate statements
        /// </summary>
        private static TSqlStatement _getFirstObjectStatement(TSqlScript script)
        {
            // An empty script returns null. A script whose statements are all SET predicate
            // statements also returns null, so callers must check for null.
            if (script.Batches.Count == 0) return null;

            // Statements are flattened across batches in order. The result can come from a later
            // batch when earlier batches hold only SET predicate statements.
            var foundStatement = script.Batches.SelectMany(
                c => c.Statements, (c, y) => new { c, y }).Where(a => !(a.y is PredicateSetStatement)).
                 Select(a => a.y).FirstOrDefault();
            return foundStatement;
        }
    }
}
