/*
 * Wraps a single drift-correction statement in a list of four batches: USE $(DatabaseName), a
 * start PRINT, the statement itself, and a finish PRINT. No batch here is wrapped in a
 * migration-log check, and each call builds a new list.
 */
using System.Collections.Generic;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.TransactSql;

namespace RenbeDor.Scripts
{
    static class PlaceholderBatchGenerator
    {
        internal static IList<TSqlBatch> GetPlaceholderBatch(
            TSqlStatement placeholderStatement,
            bool canChangeDatabase)
        {
            // Get the batches within the placeholder.
            var batchList = new List<TSqlBatch>();

            // The placeholder statement is inserted at index 0 first. The two inserts that follow
            // push it down to third place.
            batchList.Insert(0, TSqlStatementFactory.CreateSingleStatementBatch(placeholderStatement));

            const string printMessage = "\r\n\r\n***** EXECUTING DRIFT-CORRECTION SCRIPT *****";
            var beforeBatch = new TSqlBatch();
            beforeBatch.Statements.Add(TSqlStatementFactory.CreatePrintStatement(printMessage));
            batchList.Insert(0, beforeBatch);

            // This goes in at index 0 last, so the database switch comes before both the start
            // message and the statement.
            batchList.Insert(0, TSqlStatementFactory.CreateSingleStatementBatch(
                TSqlStatementFactory.CreateUseStatement("$(DatabaseName)", canChangeDatabase)));


            const string printMessage2 = "***** FINISHED EXECUTING DRIFT-CORRECTION SCRIPT *****\r\n";
            var afterBatch = new TSqlBatch();
            afterBatch.Statements.Add(TSqlStatementFactory.CreatePrintStatement(printMessage2));
            batchList.Add(afterBatch);

            return batchList;
        }
    }
}
