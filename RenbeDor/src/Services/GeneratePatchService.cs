/*
 * Builds a SQLCMD-mode patch script from a project's migrations and writes it to an output file.
 * GeneratePatchScript first queries the target to decide whether the migration log table script is
 * needed. It then adds a USE batch, the optional log table batches and an optional baseline batch
 * outside any transaction. Next it adds per-migration batches through TransactionalScriptBuilder.
 * Finally it builds status messages, logs to the build logger if one is given, and writes the
 * preamble, connection precondition, optional pre-deploy scripts, the migrations, optional
 * post-deploy scripts and the footer, in that order. Baseline migrations are counted and reported
 * separately and never get deploy batches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using log4net;
using RenbeDor.Baseline;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.Migrations;
using RenbeDor.Scripts;
using RenbeDor.TransactSql;
using RenbeDor.Properties;

namespace RenbeDor.Services
{
    public static class GeneratePatchService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GeneratePatchService));

        /// <summary>
        /// Takes the current IDatabaseProject and generates a patch script based on it
        /// </summary>
        /// <param name="migrations">The list of migration to include in this publish. May already be filtered.</param>
        /// <param name="markAsImported">Should we explicitly create a baseline, or mark the migration as deployed/imported?</param>
        /// <param name="databaseProject">The project to generate a script from</param>
        /// <param name="baselineMigrations">The list of migrations to include in an explicit baseline</param>
        /// <param name="targetDatabaseName">The name of the database we're migrating</param>
        /// <param name="showTeamCityMessages">If true, TeamCity buildStatus tag will have migration information in it</param>
        /// <param name="oneTransactionPerMigration">If true, each migbration will be created in its own transaction</param>
        /// <param name="includePrePostDeployScripts">If true, Pre and Post Deployment scripts will be inlined into the generated script</param>
        /// <param name="taskLoggingHelper">For logging messages as part of a build</param>
        public static void GeneratePatchScript(IList<Migration> migrations, bool markAsImported, IDatabaseProject databaseProject, IList<Migration> baselineMigrations, string targetDatabaseName, IConnProperties targetConnection, bool showTeamCityMessages, bool oneTransactionPerMigration, bool includePrePostDeployScripts, FileInfo outputFile, TaskLoggingHelper taskLoggingHelper = null)
        {
            // Validation runs with an empty input list, before the old output is deleted or
            // anything is written.
            BuildInputValidator.AssertBuildInputValid(outputFile, new List<FileInfo>());

            // The old output is deleted before the early returns below, so a build with errors or
            // unparseable migrations leaves no script behind.
            if (outputFile.Exists) outputFile.Delete();

            // This call queries the target connection. Its result decides both whether the log
            // table batches are added and whether the build log mentions them.
            var shouldIncludeMigrationLogDeployment = _getIncludeMigrationLogDeployment(databaseProject, targetConnection);
            // Baseline migrations are only counted, not deployed. For example, 5 migrations with 2
            // baselined gives 3.
            var migrationCountForOutput = migrations.Count - baselineMigrations.Count;

            if (taskLoggingHelper != null && taskLoggingHelper.HasLoggedErrors) return;
            if (MigrationListHelpers.HasUnparseableMigrations(migrations)) return;

            var tsqlScript = new TSqlScript();

            var scriptBuilder = new TransactionalScriptBuilder
            {
                OneTransactionPerMigration = oneTransactionPerMigration
            };
            // Setup batches are collected in run order. The USE batch comes first so that every
            // later batch runs in the target database.
            var patchScriptBatches = new List<TSqlBatch>();

            // Add the Use Database statement for the patch script
            var useBatch = TSqlStatementFactory.CreateSingleStatementBatch(TSqlStatementFactory.CreateUseStatement("$(DatabaseName)", true));
            patchScriptBatches.Add(useBatch);

            if (shouldIncludeMigrationLogDeployment)
            {
                // Generate the Table equivalent of SchemaVersions migration log and add to publish.
                var migrationLogScript = MigrationLogScriptFactory.CreateScript(databaseProject.Settings, databaseProject.SqlDSP);
                // This registers the existence of the migration log table to the output.
                patchScriptBatches.AddRange(migrationLogScript.Batches);
            }

            if (baselineMigrations.Any())
            {
                var baselineBatch = BaselineBatchAppender.CreateBaselineBatch(baselineMigrations, databaseProject.SqlDSP, databaseProject.Settings, markAsImported);
                patchScriptBatches.Add(baselineBatch);
            }

            // allowTransactions is false, so the builder does not put the USE, log table and
            // baseline batches inside any transaction.
            scriptBuilder.AddBatches(patchScriptBatches, allowTransactions: false);

            // Except removes baseline migrations by equality and also drops duplicate entries, so
            // each remaining migration is emitted once.
            var migrationsToInclude = migrations.Except(baselineMigrations).ToList();
            if (migrationsToInclude.Any())
            {
                foreach (var migr in migrationsToInclude)
                {
                    // Only DeployOnce, DeployChanges and AdHoc produce batches. Migrations of any
                    // other type are skipped without output.
                    if (migr.MigrationType == MigrationType.DeployOnce || migr.MigrationType == MigrationType.DeployChanges)
                    {
                        var script = _getUnconditionalBatches(migr, databaseProject, true);
                        // Each migration's own AutomaticTransactionHandling flag goes to the
                        // builder, together with OneTransactionPerMigration, to decide how that
                        // migration is wrapped.
                        scriptBuilder.AddBatches(script, migr.AutomaticTransactionHandling);
                    }
                    else if (migr.MigrationType == MigrationType.AdHoc)
                    {
                        // An AdHoc migration contributes only a placeholder PRINT carrying its
                        // MigrationId, not its own SQL.
                        var placeholderBatches = _getAdHocPatchScript(migr, true);
                        scriptBuilder.AddBatches(placeholderBatches, migr.AutomaticTransactionHandling);
                    }
                }
            }

            // tsqlScript receives the built batches and is the object written out later, either by
            // PendingMigrationAppender or by TSqlWriter.
            foreach (var batch in scriptBuilder.Build())
                tsqlScript.Batches.Add(batch);

            // This flag controls two things: the success PRINT appended after all migration
            // batches, and the incremental header written before them.
            var hasIncrementalMigrations = MigrationListHelpers.HasIncrementalMigrations(migrations);
            string outputDeployedSuccessfully;
            string outputPendingDeployment;
            // The messages are computed even without a logger, because the success text may be
            // embedded in the script itself as a PRINT.
            _getOutputMessages(migrations, baselineMigrations, migrationCountForOutput, showTeamCityMessages, out outputDeployedSuccessfully, out outputPendingDeployment);

            // if this script contains any incremental migration scripts AND has a print
            // statement generated for it, add the print statement.
            if (hasIncrementalMigrations)
                _appendSuccessStatement(outputDeployedSuccessfully, tsqlScript);

            // Build output is produced only when a TaskLoggingHelper is supplied. The pending
            // message is logged at High importance.
            if (taskLoggingHelper != null)
            {
                // Log incremental script deployment message
                taskLoggingHelper.LogMessageFromText(outputPendingDeployment, MessageImportance.High);

                _logUnappliedMigrations(databaseProject, migrations, baselineMigrations, targetConnection, shouldIncludeMigrationLogDeployment, taskLoggingHelper);
            }

            // StreamWriter does not create missing folders, so the output directory is created
            // first.
            if (!outputFile.Directory.Exists)
            {
                outputFile.Directory.Create();
            }

            // With append set to false, any file at this path is overwritten. The text is UTF-8
            // encoded.
            using (var writer = new StreamWriter(outputFile.FullName, false, Encoding.UTF8))
            {
                try
                {

                    // Write Sql Cmd mode variable definition statements
                    string projectRootFolder = databaseProject.ProjectRootFolder.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    // The root path is normalised to end in exactly one separator: both
                    // "root\proj" and "root\proj\" become "root\proj\".
                    var setVarStatements = SetVarStatementFactory.CreateSetVarStatements(targetDatabaseName, targetConnection, databaseProject.Settings, true, projectRootFolder);

                    // Write Sql Cmd Header

                    ScriptSectionAppender.WriteScriptPreamble(databaseProject, baselineMigrations.Count, setVarStatements, migrationCountForOutput.ToString(), targetDatabaseName, targetConnection.InternalServerName, writer);

                    // Write a conditional connection for the migration scripts
                    writer.WriteLine(Resources.SqlUnconditionalScriptPrecondition, targetConnection.InternalServerName, targetDatabaseName);

                    // Pre-deployment scripts are written after the connection precondition and
                    // ahead of all migration content.
                    if (includePrePostDeployScripts)
                    {
                        ScriptSectionAppender.WritePreDeployScripts(databaseProject, taskLoggingHelper, writer);
                    }

                    // Actually do the work, appending the migration scripts

                    if (taskLoggingHelper != null)
                    {
                        taskLoggingHelper.LogMessageFromText("\r\nGenerating \"" + outputFile.FullName + "\"...", MessageImportance.High);
                    }

                    Log.Debug(string.Format("Generating Sql Fragment '{0}'...", outputFile.Name));

                    // The incremental header is written only when at least one incremental
                    // migration exists, matching the success PRINT added earlier.
                    if (hasIncrementalMigrations)
                        ScriptSectionAppender.WriteIncrementalMigrationHeader(writer);

                    // write out unconditional migration script
                    if (migrations.Any())
                    {
                        // This list excludes baseline migrations. If every migration is baselined,
                        // the list is empty, but this branch is still taken because migrations is
                        // not empty.
                        var pendingMigrations = migrationsToInclude;

                        // tsqlScript is passed along, so this call is responsible for writing the
                        // built batches as well as the pending migrations.
                        PendingMigrationAppender.WritePendingMigrations(databaseProject, pendingMigrations, tsqlScript, writer);

                        // Log if the database will actually get deployed
                        if (taskLoggingHelper != null && migrations.Count != 0)
                            _logIfUndeployed(databaseProject, targetConnection, taskLoggingHelper);
                    }
                    else
                    {
                        // just write out the unconditional script
                        TSqlWriter.WriteScriptToStream(tsqlScript, databaseProject.SqlDSP, writer);
                    }

                    // Post-deployment scripts follow all migration output, and only the footer
                    // comes after them.
                    if (includePrePostDeployScripts)
                    {
                        ScriptSectionAppender.WritePostDeploymentScripts(databaseProject, taskLoggingHelper, writer, true);
                    }

                    ScriptSectionAppender.WriteFooter(writer);

                    Log.Debug("Done.");

                }
                finally
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when the migration log table is missing, or when it exists but needs an
        /// upgrade. Returns false only when the table exists and is current.
        /// </summary>
        private static bool _getIncludeMigrationLogDeployment(IDatabaseProject databaseProject, IConnProperties targetConn)
        {
            if (!targetConn.DoesMigrationTableExist(databaseProject.Settings.MigrationLogSchemaName, databaseProject.Settings.MigrationLogTableName, false))
                return true;

            // if the view doens't exist, we need to upgrade, so we need the script.
            return targetConn.DoesMigrationTableRequireUpgrade(databaseProject.Settings.MigrationLogSchemaName,
                                                               databaseProject.Settings.MigrationLogTableName,
                                                               databaseProject.Settings.MigrationLogViewName,
                                                               databaseProject.SqlDSP);
        }

        /// <summary>
        /// The PRINT batch is added after every migration batch, so its message appears only once
        /// the batches before it have run.
        /// </summary>
        private static void _appendSuccessStatement(string outputDeployedSuccessfully, TSqlScript script)
        {
            TSqlBatch printBatch = TSqlStatementFactory.CreateSingleStatementBatch(TSqlStatementFactory.CreatePrintStatement(outputDeployedSuccessfully));
            script.Batches.Add(printBatch);
        }

        /// <summary>
        /// Logs a notice if the target database will be created, a notice if the log table script
        /// is included, and every migration labelled Deploy or Mark as Deployed according to
        /// baseline membership.
        /// </summary>
        private static void _logUnappliedMigrations(IDatabaseProject databaseProject, IList<Migration> migrationList, IList<Migration> baselineMigrationList, IConnProperties targetConn, bool includeMigrationLogDeployment, TaskLoggingHelper logger)
        {
            if (!targetConn.DoesDatabaseExist())
                logger.LogMessageFromText(string.Format("\r\n**The [{0}] database will be created when the generated script is executed**", targetConn.DatabaseName), MessageImportance.High);

            if (includeMigrationLogDeployment)
            {
                logger.LogMessageFromText(
                    string.Format("\r\nIncluding the [{0}].[{1}] table script...",
                        databaseProject.Settings.MigrationLogSchemaName, databaseProject.Settings.MigrationLogTableName), MessageImportance.Normal);
            }

            if (migrationList.Any())
            {
                logger.LogMessageFromText("\r\n", MessageImportance.High);
                foreach (var migr in migrationList)
                {
                    // Contains uses the same Migration equality as the Except that chose which
                    // migrations get deploy batches.
                    if (!baselineMigrationList.Contains(migr))
                    {
                        logger.LogMessageFromText("  (Deploy) " + migr.SubPath, MessageImportance.High);
                    }
                    else
                    {
                        logger.LogMessageFromText("  (Mark as Deployed) " + migr.SubPath, MessageImportance.High);
                    }
                }

                logger.LogMessageFromText("\r\n", MessageImportance.High);
            }
        }

        /// <summary>
        /// Builds two parallel messages. For example, 4 migrations with 1 baselined and TeamCity
        /// off give "1 migration(s) baselined, 3 migration(s) deployed successfully".
        /// </summary>
        private static void _getOutputMessages(IList<Migration> migrationList, IList<Migration> baselineMigrationList, int migrationCountForOutput, bool showTeamCityMessages, out string outputDeployedSuccessfully, out string outputPendingDeployment)
        {
            if (migrationCountForOutput == 0)
            {
                outputDeployedSuccessfully = Resources.MessageNoPendingMigrations;
                outputPendingDeployment = Resources.MessageNoPendingMigrations;
            }
            else if (showTeamCityMessages && migrationCountForOutput == 1)
            {
                // With a count of 1, this is the file name of the single non-baseline migration.
                var firstMigration = migrationList.Except(baselineMigrationList).First().MigrationFile.Name;
                outputDeployedSuccessfully = string.Format("\"{0}\" deployed successfully", firstMigration);
                outputPendingDeployment = string.Format("\"{0}\" pending deployment", firstMigration);
            }
            else
            {
                outputDeployedSuccessfully = string.Format("{0} migration(s) deployed successfully", migrationCountForOutput);
                outputPendingDeployment = string.Format("{0} migration(s) pending deployment", migrationCountForOutput);
            }
            // The baseline text is prefixed to whichever message was chosen above, including the
            // no-pending-migrations text.
            if (baselineMigrationList.Count != 0)
            {
                if (showTeamCityMessages && baselineMigrationList.Count == 1)
                {
                    var firstBaselineMigration = baselineMigrationList[0].MigrationFile.Name;
                    outputDeployedSuccessfully = string.Format("\"{0}\" baselined, {1}", firstBaselineMigration, outputDeployedSuccessfully);
                    outputPendingDeployment = string.Format("\"{0}\" pending baseline, {1}", firstBaselineMigration, outputPendingDeployment);
                }
                else
                {
                    outputDeployedSuccessfully = string.Format("{0} migration(s) baselined, {1}", baselineMigrationList.Count, outputDeployedSuccessfully);
                    outputPendingDeployment = string.Format("{0} migration(s) in baseline, {1}", baselineMigrationList.Count, outputPendingDeployment);
                }
            }

            // With TeamCity on, each message passes through GetBuildSafeString and is wrapped as a
            // buildStatus service message, e.g. ##teamcity[buildStatus text='...'].
            if (showTeamCityMessages)
            {
                string buildStatusHeading = "##teamcity[buildStatus text='{0}']";
                outputDeployedSuccessfully = string.Format(buildStatusHeading, FileStringHelpers.GetBuildSafeString(outputDeployedSuccessfully));
                outputPendingDeployment = string.Format(buildStatusHeading, FileStringHelpers.GetBuildSafeString(outputPendingDeployment));
            }
        }

        /// <summary>
        /// Nothing is logged when deploy-on-build is set, or when deploy-on-new-database is set and
        /// the target does not exist yet. Otherwise the hint depends on whether the build runs
        /// inside Visual Studio.
        /// </summary>
        private static void _logIfUndeployed(IDatabaseProject databaseProject, IConnProperties targetConn, TaskLoggingHelper logger)
        {
            if (databaseProject.Settings.DBDeployOnBuild)
                return;

            if (databaseProject.Settings.DBDeployOnNewDatabaseBuild && !targetConn.DoesDatabaseExist())
                return;

            if (databaseProject.Settings.BuildingInsideVisualStudio)
            {
                logger.LogMessageFromText("\r\n**These migrations have not yet been deployed. Start your solution to execute these database changes (or alternately click the Deploy button in the RenbeDor tool-window).\r\n", MessageImportance.High);
            }
            else
            {
                logger.LogMessageFromText("\r\n**These migrations have not yet been deployed. Pass in the DBDeployOnBuild=True property to execute these database changes upon successful build. Alternately, call the Deploy target (useful for deploying changes as part of a separate step).\r\n", MessageImportance.High);
            }
        }

        /// <summary>
        /// The placeholder text uses the same "PLACEHOLDER:" plus MigrationId format as
        /// _getUnconditionalBatches.
        /// </summary>
        private static IList<TSqlBatch> _getAdHocPatchScript(Migration migr, bool canChangeDatabase)
        {
            return PlaceholderBatchGenerator.GetPlaceholderBatch(TSqlStatementFactory.CreatePrintStatement(string.Format("PLACEHOLDER:{0}", migr.MigrationId)), canChangeDatabase);
        }

        /// <summary>
        /// The unconditional batches are built from the migration log schema, table and view names,
        /// the SqlDSP, the semver setting and the migration's transaction flag.
        /// </summary>
        private static IList<TSqlBatch> _getUnconditionalBatches(Migration migration, IDatabaseProject databaseProject, bool canChangeDatabase)
        {
            // This script gets the messages which identify which migration we're running. It doesn't have to be a print statement, but the design might change, so careful when you review this.
            var adHocMessagePlaceholder = string.Format("PLACEHOLDER:{0}", migration.MigrationId);

            var fragmentPlaceholder = TSqlStatementFactory.CreatePrintStatement(adHocMessagePlaceholder);

            return UnconditionalBatchGenerator.GetUnconditionalBatches(migration, fragmentPlaceholder, databaseProject.Settings.MigrationLogSchemaName,
                                                                       databaseProject.Settings.MigrationLogTableName,
                                                                       databaseProject.Settings.MigrationLogViewName, databaseProject.SqlDSP,
                                                                       databaseProject.Settings.DeployOnceUseSemver,
                                                                       canChangeDatabase, migration.AutomaticTransactionHandling);
        }
    }
}
