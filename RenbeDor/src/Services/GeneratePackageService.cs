/*
 * Writes one SQL deployment script for a project. It validates migrations and returns early, with
 * no script written, on logged errors or unparseable migrations. It then builds a T-SQL script: a
 * USE statement, migration log setup and baseline statements outside transactions, then the
 * batches of each migration in order. That script is written between a preamble of SQLCMD
 * variables, pre- and post-deployment scripts, a success message and a footer.
 */
using log4net;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Baseline;
using RenbeDor.Entities;
using RenbeDor.Migrations;
using RenbeDor.Scripts;
using RenbeDor.TransactSql;

namespace RenbeDor.Services
{
    public static class GeneratePackageService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (GeneratePackageService));

        public static void GeneratePackageDeploymentScript(IDatabaseProject databaseProject, string targetDatabaseName, 
            FileInfo outputFile, Microsoft.Build.Utilities.TaskLoggingHelper taskLoggingHelper)
        {
            // Both lists copy all project migrations; the second feeds the inclusion check and
            // baseline selection.
            var workingMigrations = databaseProject.Migrations.ToList();
            var baseselineMigrations = databaseProject.Migrations.ToList();

            // Version details are logged only when a build logger is present and semantic
            // versioning is on.
            if (taskLoggingHelper != null && databaseProject.Settings.DeployOnceUseSemver)
            {
                VersionInformationLogger.WriteVersionInformation(databaseProject, taskLoggingHelper);
            }

            BuildInputValidator.AssertBuildInputValid(outputFile, new System.Collections.Generic.List<FileInfo>());

            // The old output is deleted before validation, so any early return below leaves no
            // script file at all.
            if (outputFile.Exists)
            {
                outputFile.Delete();
            }

            var sandboxProperties = databaseProject.SandboxDatabaseProperties;

            if (workingMigrations.Any())
            {
                MigrationValidator.ValidateAndLogMigrations(workingMigrations, databaseProject.IsFiltered, databaseProject, taskLoggingHelper);

                MigrationInclusionValidator.VerifyAllMigrationsIncluded(baseselineMigrations, databaseProject, taskLoggingHelper);
            }

            // Errors logged by either validator end generation here.
            if (taskLoggingHelper != null && taskLoggingHelper.HasLoggedErrors)
            {
                return;
            }

            if (workingMigrations.HasUnparseableMigrations())
            {
                return;
            }

            var deployScript = new TSqlScript();
            var isOnPremises = !_isAzureProject(databaseProject);
            var settings = databaseProject.Settings;
            var scriptBuilder = new TransactionalScriptBuilder();

            var preTransactionBatches = new System.Collections.Generic.List<TSqlBatch>();
            var useDatabaseBatch = TSqlStatementFactory.CreateSingleStatementBatch(
                TSqlStatementFactory.CreateUseStatement("$(DatabaseName)", isOnPremises));

            preTransactionBatches.Add(useDatabaseBatch);

            var migrationLogScript = MigrationLogScriptFactory.CreateScript(databaseProject.Settings, 
                databaseProject.SqlDSP);
            preTransactionBatches.AddRange(migrationLogScript.Batches);

            // Uses the same settings-driven selection as an existing-database deploy, but without
            // GetBaselineMigrationList's deploy-type and SkipBaselineCheck gate.
            var baselineScript = BaselineStatementFactory.CreateBaseline(BaselineMigrationProvider.GetBaselineMigrations(
                baseselineMigrations, databaseProject.BaselineVersion, settings),
                false, // always ignore string literal mismatches
                settings,
                databaseProject.SqlDSP);
            preTransactionBatches.Add(baselineScript);

            // Setup batches go in with transactions disallowed, ahead of every migration batch.
            scriptBuilder.AddBatches(preTransactionBatches, allowTransactions: false);

            foreach (var migration in workingMigrations)
            {
                var migrationBatches = ConditionalBatchGenerator.GetConditionalBatches(
                    migration,
                    settings.MigrationLogSchemaName,
                    settings.MigrationLogTableName,
                    settings.MigrationLogViewName,
                    databaseProject.SqlDSP,
                    settings.DeployOnceUseSemver,
                    isOnPremises);
                // Batches are generated from the migration log names and the semver setting;
                // AutomaticTransactionHandling decides whether the builder may put them in a
                // transaction.
                scriptBuilder.AddBatches(migrationBatches, migration.AutomaticTransactionHandling);
            }

            var conditionalBatches = scriptBuilder.Build();

            foreach (var batch in conditionalBatches)
            {
                deployScript.Batches.Add(batch);
            }

            // When any migration is incremental, an extra header is written before the script
            // body.
            var skipUseDb = workingMigrations.HasIncrementalMigrations();

            if (!outputFile.Directory.Exists)
            {
                outputFile.Directory.Create();
            }

            // Overwrites as UTF-8, and sections appear in the file in the order written below:
            // preamble, pre-deploy scripts, optional incremental header, main script, post-deploy
            // scripts, success PRINT, footer.
            using (var scriptFile = new StreamWriter(outputFile.FullName, append: false, encoding: Encoding.UTF8))
            {
                try
                {
                    var setVarStatements = SetVarStatementFactory.CreateSetVarStatements(
                        targetDatabaseName,
                        sandboxProperties,
                        databaseProject.Settings,
                        false,
                        string.Empty);
                    
                    ScriptSectionAppender.WriteScriptPreamble(
                        databaseProject,
                        0,
                        setVarStatements,
                        "(variable)",
                        targetDatabaseName + " (configurable)",
                        "(any)",
                        scriptFile);

                    ScriptSectionAppender.WritePreDeployScripts(databaseProject, taskLoggingHelper, scriptFile);

                    if (taskLoggingHelper != null)
                    {
                        taskLoggingHelper.LogMessageFromText("\r\nGenerating \"" + outputFile.FullName + "\"...",
                            Microsoft.Build.Framework.MessageImportance.High);
                    }

                    Log.Debug(string.Format("Generating Sql Fragment '{0}'...", outputFile.Name));

                    if (skipUseDb)
                    {
                        ScriptSectionAppender.WriteIncrementalMigrationHeader(scriptFile);
                    }

                    TSqlWriter.WriteScriptToStream(deployScript, databaseProject.SqlDSP, scriptFile);
                    ScriptSectionAppender.WritePostDeploymentScripts(databaseProject, taskLoggingHelper, scriptFile, isOnPremises);
                    scriptFile.WriteLine("PRINT 'Deployment completed successfully.'");
                    ScriptSectionAppender.WriteFooter(scriptFile);

                    Log.Debug("Done.");
                }
                finally
                {
                    scriptFile.Close();
                }
            }
        }

        private static bool _isAzureProject(IDatabaseProject databaseProject)
        {                      
            // Only the two Azure variants count as Azure; every other SqlDSP is treated as
            // on-premises, which shapes the USE statement, the migration batches and the
            // post-deploy scripts.
            return databaseProject.SqlDSP == SqlDSP.SqlAzure || databaseProject.SqlDSP == SqlDSP.SqlAzureV12;
        }
    }
}
