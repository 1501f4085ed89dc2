using System.Collections.Generic;
using System.IO;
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
        /// Puts a DROP guard for the scripted object in its own batch before the CREATE of a
        /// procedure, view, function, DML trigger or synonym, so the script can be run again.
        /// Returns false, with the script as read, when it does not parse, does not create such
        /// an object first, or already starts with something else (e.g. its guard).
        /// </summary>
        public static bool MakeScriptRerunnable(TextReader reader, SqlDSP sqlDsp, bool forceContinueOnError, out TSqlScript script)
        {
            var scriptText = reader.ReadToEnd();
            IList<ParseError> errors;
            script = TSqlScriptParser.ParseScript(scriptText, new FileInfo("RerunnableScript.sql"), out errors, null, sqlDsp, forceContinueOnError);
            var statement = errors.Count == 0 ? _getFirstObjectStatement(script) : null;

            string objectType = null;
            SchemaObjectName objectName = null;
            if (statement is CreateProcedureStatement)
            {
                objectType = "PROCEDURE";
                objectName = ((CreateProcedureStatement)statement).ProcedureReference.Name;
            }
            else if (statement is CreateViewStatement)
            {
                objectType = "VIEW";
                objectName = ((CreateViewStatement)statement).SchemaObjectName;
            }
            else if (statement is CreateFunctionStatement)
            {
                objectType = "FUNCTION";
                objectName = ((CreateFunctionStatement)statement).Name;
            }
            else if (statement is CreateTriggerStatement && ((CreateTriggerStatement)statement).TriggerObject.TriggerScope == TriggerScope.Normal)
            {
                objectType = "TRIGGER";
                objectName = ((CreateTriggerStatement)statement).Name;
            }
            else if (statement is CreateSynonymStatement)
            {
                objectType = "SYNONYM";
                objectName = ((CreateSynonymStatement)statement).Name;
            }
            if (objectType == null)
            {
                return false;
            }

            var quotedName = string.Join(".", objectName.Identifiers.Select(i => "[" + i.Value.Replace("]", "]]") + "]"));
            var dropGuard = string.Format("IF OBJECT_ID('{0}') IS NOT NULL\r\n\tDROP {1} {2};\r\n\r\nGO\r\n",
                quotedName.Replace("'", "''"), objectType, quotedName);
            script = TSqlScriptParser.ParseScript(scriptText.Insert(statement.StartOffset, dropGuard), new FileInfo("RerunnableScript.sql"), out errors, null, sqlDsp, forceContinueOnError);
            return true;
        }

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
            return script.Batches.SelectMany(
                c => c.Statements, (c, y) => new { c, y }).Where(a => !(a.y is PredicateSetStatement)).
                 Select(a => a.y).FirstOrDefault();
        }
    }
}
