/*
 * Renders a deployment script to text and replaces each placeholder PRINT statement with the full
 * body of the pending migration it names. The result is written out, followed by a closing GO.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.TransactSql;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenbeDor.Scripts
{
    public static class PendingMigrationAppender
    {
        public static void WritePendingMigrations(IDatabaseProject databaseProject, IEnumerable<Migration> pendingMigrations, TSqlScript script, StreamWriter tw)
        {
            var migrationScript = TSqlWriter.WriteScriptToString(script, databaseProject.SqlDSP);

            // Keyed by migration ID, and ToDictionary throws if two pending migrations share an
            // ID.
            var pendingMigrationMap =
                pendingMigrations.ToDictionary(o => o.MigrationId);

            // Each match of PRINT 'PLACEHOLDER:' followed by an ID captures that ID text. The text
            // must parse as a GUID and belong to a pending migration, or else Guid.Parse or the
            // dictionary lookup throws.
            var migrationScriptWithPendingMigrations = Regex.Replace(migrationScript, "PRINT 'PLACEHOLDER:([^']+)';",
                                                                     m =>
                                                                     {
                                                                         var recordIdToInsert =
                                                                             Guid.Parse(m.Groups[1].Value);
                                                                         return
                                                                             MigrationScriptBuilder.
                                                                                 BuildMigrationScript(
                                                                                     pendingMigrationMap
                                                                                         [recordIdToInsert]);
                                                                     });

            tw.WriteLine(migrationScriptWithPendingMigrations);
            tw.WriteLine("GO");
        }
    }
}
