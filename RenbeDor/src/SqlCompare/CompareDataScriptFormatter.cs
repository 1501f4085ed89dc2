/*
 * Rewrites a data sync SQL script file in place. It parses the file, wraps each batch that writes
 * to a baseline-changed table in an IF block, and drops the first batch when it starts with a SET
 * option statement. It then joins prefix and suffix text around the result and writes it back.
 * ReformatSql drives the flow. _addBaselineDataObjectConditional finds each changed table's batch
 * from insert targets, then update targets, then SET IDENTITY_INSERT ON tables, then bracketed
 * names in PRINT messages. It widens the search only while fewer distinct batches than changes
 * have been found. Both helpers edit the same parsed TSqlScript's batch list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.PendingChanges;
using RenbeDor.Properties;
using RenbeDor.TransactSql;

namespace RenbeDor.SqlCompare
{
    public static class CompareDataScriptFormatter
    {
        /// <summary>
        /// Overwrites scriptFile with the result; prefixText and suffixText are raw text joined
        /// around the generated script, so together with it they must parse as T-SQL, because the
        /// combined text is parsed again before writing.
        /// </summary>
        public static void ReformatSql(FileInfo scriptFile, SqlDSP sqlDsp, IEnumerable<PendingChange> baselineChanges, string prefixText, string suffixText, ILog log)
        {
            TSqlScript script;
            using (var scriptFileReader = new StreamReader(scriptFile.FullName))
            {
                try
                {
                    log.Debug($"Parsing data sync script for any objects requiring a baseline check '{scriptFile.Name}'...");
                    script = TSqlScriptParser.ParseScriptFragment(scriptFileReader, sqlDsp);
                }
                finally
                {
                    scriptFileReader.Close();
                }
            }

            // Null or empty baselineChanges skip only the conditional wrapping; the remaining
            // steps still run.
            if (baselineChanges != null && baselineChanges.Count() != 0)
            {
                _addBaselineDataObjectConditional(ref script, sqlDsp, baselineChanges);
            }

            // Runs after the wrapping, which keeps batch positions; First() throws when the script
            // has no batches or its first batch has no statements.
            _removeFirstBatchIfSetStatements(ref script);

            var scriptString = prefixText + TSqlWriter.WriteFragmentToString(script, sqlDsp) + suffixText;

            // Parsing the combined text makes the prefix and suffix part of the fragment, so the
            // writer emits the whole script in one formatting pass.
            script = TSqlScriptParser.ParseScriptFragment(new StringReader(scriptString), sqlDsp);

            TSqlWriter.WriteFragmentToFile(script, scriptFile);
        }

        static void _removeFirstBatchIfSetStatements(ref TSqlScript script)
        {
            // Only the first statement is tested, but the whole first batch is removed, including
            // any other statements it holds.
            if (script.Batches.First().Statements.First() as PredicateSetStatement != null)
            {
                script.Batches.Remove(script.Batches.First());
            }
        }

        /// <summary>
        /// Each collected entry pairs a batch with one table it touches, so the same batch can
        /// appear several times.
        /// </summary>
        static void _addBaselineDataObjectConditional(ref TSqlScript script, SqlDSP sqlDsp,
            IEnumerable<PendingChange> baselineChanges)
        {
            // Get list of all objects being inserted into in script
            var allInserts = script.Batches.SelectMany(b => b.Statements, (b, s) => new { b, s }).Where(a => a.s as InsertStatement != null && (a.s as InsertStatement).InsertSpecification.Target as NamedTableReference != null).Select(a => new { Batch = a.b, SchemaObject = ((a.s as InsertStatement).InsertSpecification.Target as NamedTableReference).SchemaObject }).ToList();

            // Distinct batches found so far are compared with the number of changes: 3 changes
            // with inserts in only 2 batches gives 2 < 3, so update targets are collected too.
            if (allInserts.GroupBy(b => b.Batch).Count() < baselineChanges.Count())
            {
                // Add batches for mergeing
                allInserts = allInserts
                .Concat(script.Batches
                                .SelectMany(b => b.Statements, (b, s) => new { b, s })
                                .Where(a => a.s as UpdateStatement != null
                                            && (a.s as UpdateStatement).UpdateSpecification.Target as NamedTableReference != null)
                                .Select(a => new {
                                                    Batch = a.b,
                                                    SchemaObject = ((a.s as UpdateStatement)
                                                                        .UpdateSpecification
                                                                            .Target as NamedTableReference).SchemaObject
                                }))
                                .ToList();
            }

            // The same count decides whether tables switched on with SET IDENTITY_INSERT are
            // added.
            if (allInserts.GroupBy(b => b.Batch).Count() < baselineChanges.Count())
            {
                // Add batches for dataupgrade
                allInserts = allInserts
                .Concat(script.Batches
                                .SelectMany(b => b.Statements, (b, s) => new { b, s })
                                .Where(a => a.s as SetIdentityInsertStatement != null
                                            && (a.s as SetIdentityInsertStatement).IsOn)
                                .Select(a => new { Batch = a.b, SchemaObject = ((SetIdentityInsertStatement)a.s).Table })).ToList();
            }

            if (allInserts.GroupBy(b => b.Batch).Count() < baselineChanges.Count())
            {
                foreach (var printerStatement in script.Batches
                                                .SelectMany(b => b.Statements, (b, p) => new {b, p })
                                                .Where(a => a.p as PrintStatement != null && ((PrintStatement) a.p).Expression as ParenthesisExpression  != null   
                                                            && (((PrintStatement) a.p).Expression as ParenthesisExpression).Expression as StringLiteral != null)
                                                .Select(a => new { Batch = a.b, PrintString = ((StringLiteral)((ParenthesisExpression)((PrintStatement) a.p).Expression).Expression).Value }).ToList())
                {
                    // The name is rebuilt from the PRINT text: for "[dbo].[Customer]" the split on
                    // '.' gives schema "[dbo]", the rest after the dot is "[Customer]", and
                    // trimming brackets yields dbo and Customer.
                    var inSquareBrackets = "[" + printerStatement.PrintString.After("[");
                    if (inSquareBrackets.Length != 0 && inSquareBrackets.IndexOf('.') > 0)
                    {
                        var schema = inSquareBrackets.Split(new char[] {'.'})[0];
                        var table = schema.Length < inSquareBrackets.Length ? inSquareBrackets.Substring(schema.Length + 1) : "[Unknown]";
                        var schemaItem = new SchemaObjectName();
                        schemaItem.Identifiers.Add(TSqlStatementFactory.CreateIdentifier(schema.TrimStart('[').TrimEnd(']'), QuoteType.SquareBracket));
                        schemaItem.Identifiers.Add(TSqlStatementFactory.CreateIdentifier(table.TrimStart('[').TrimEnd(']'), QuoteType.SquareBracket));

                        allInserts.Add(new {printerStatement.Batch, SchemaObject = schemaItem});
                    }
                }
            }

            foreach (var baselineChange in baselineChanges)
            {
                // Schema and table are matched with string Equals, so the match is case-sensitive
                // and only the first matching entry is used.
                var objectWrapper = allInserts.FirstOrDefault(x => x.SchemaObject.SchemaIdentifier.Value.Equals(baselineChange.ObjectOwner) && x.SchemaObject.BaseIdentifier.Value.Equals(baselineChange.ObjectName));
                // When two changes map to the same batch, the second is skipped because the first
                // already removed that batch from the script.
                if (objectWrapper == null || !script.Batches.Contains(objectWrapper.Batch))
                {
                    continue;
                }

                // Get the baseline change condition
                IList<ParseError> parseErrors;
                // The resource template is formatted with owner and name, and only its first batch
                // is kept.
                var conditionBatch = TSqlScriptParser.ParseScript(
                    string.Format(Resources.SqlDataSyncBaselineCondition, baselineChange.ObjectOwner, baselineChange.ObjectName), new FileInfo(@"DataSyncBaselieScript.sql"), out parseErrors, null, sqlDsp, false).Batches.First();

                // This IF receives the batch's statements as its THEN branch inside a BEGIN...END
                // block.
                var statementToReplace = conditionBatch.Statements.First() as IfStatement;

                var statementList = new StatementList();
                foreach (var tSqlStatement in objectWrapper.Batch.Statements)
                {
                    statementList.Statements.Add(tSqlStatement);
                }

                statementToReplace.ThenStatement = new BeginEndBlockStatement() { StatementList = statementList };

                // Inserting after the original batch and then removing it leaves the new batch at
                // the original position, so batch order is kept.
                script.Batches.Insert(script.Batches.IndexOf(objectWrapper.Batch) + 1, conditionBatch);
                script.Batches.Remove(objectWrapper.Batch);
            }
        }
    }
}
