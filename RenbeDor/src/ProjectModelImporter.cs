/*
 * Brings the files produced by a sync into the project and can record them as already deployed in
 * the sandbox database. ImportProjectModel compares file lists from before and after the sync to
 * find new and changed files. When marking is requested, it rewrites those scripts into rerunnable
 * form, builds migration-log insert statements for the ones not yet logged with the same checksum,
 * and runs them as one SQLCMD script. The rewriting must come before the inserts are built,
 * because the migrations are loaded from the files as they are at that point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.Migrations;
using RenbeDor.ProgressReporting;
using RenbeDor.Scripts;
using RenbeDor.TransactSql;

namespace RenbeDor
{
	public static class ProjectModelImporter
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof (DatabaseProject));

		public static void ImportProjectModel(IDatabaseProject databaseProject, ProgressReporterWrapper progressReporterWrapper,
			DirectoryInfo destinationFolder,
			bool markAsDeployed, IList<FileInfo> beforeSyncFiles, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles)
		{
			// beforeSyncFiles is expected to be the same kind of recursive *.sql listing taken
			// before the sync, so the two lists can be compared.
			var afterSyncFiles =
				destinationFolder.GetFiles("*.sql", SearchOption.AllDirectories).Where(file => file.Name != "ZalriLioDatabaseInfo.xml")
					.ToList();
			progressReporterWrapper.ProgressReporter.CurrentStatus = "Updating project with new/changed files...";

			var changedFiles = DirectoryComparisonHelpers.CompareDirsForNewFiles(beforeSyncFiles, afterSyncFiles);

			//Make sure we don't have any irrelevant files from code gen..
			newFiles = _exceptExcludedFiles(changedFiles).ToList();

			var updatedFiles = DirectoryComparisonHelpers.CompareDirsForChangedFiles(beforeSyncFiles, afterSyncFiles);
			modifiedFiles = _exceptExcludedFiles(updatedFiles).ToList();

			if (!markAsDeployed) return;

			// A file in both lists is marked only once.
			var markingFilesAsDeployed = newFiles.Union(modifiedFiles).ToList();

			progressReporterWrapper.ProgressReporter.CurrentStatus = "Formatting project files...";
			_parseDeployChangesScripts(markingFilesAsDeployed, databaseProject.SqlDSP);
			progressReporterWrapper.ProgressReporter.CurrentStage = ProgressStage.VerifyMigrationScript;

			progressReporterWrapper.ProgressReporter.CurrentStatus = "Marking programmable objects as deployed in Sandbox database...";
			var migrationVersions = MigrationLogHelpers.GetMigrationVersions(databaseProject, databaseProject.SandboxDatabaseProperties);

			string insertStatementsScript;
			using (var sw = new StringWriter())
			{
				var sqlScriptGenerator = ScriptGeneratorFactory.GetSqlScriptGeneratorWithOptions(databaseProject.SqlDSP);

				// _getInsertStatements is lazy, so each migration is loaded and checked as this
				// loop asks for it.
				foreach (var insertStatement in _getInsertStatements(databaseProject, markingFilesAsDeployed, migrationVersions))
				{
					sqlScriptGenerator.GenerateScript(insertStatement, sw);
				}
				insertStatementsScript = sw.ToString();
			}

			var useStatement = TSqlWriter.WriteFragmentToString(TSqlStatementFactory.CreateUseStatement("$(DatabaseName)", true), databaseProject.SqlDSP);
			var migrationLogScript =
				TSqlWriter.WriteScriptToString(MigrationLogScriptFactory.CreateScript(databaseProject.Settings, databaseProject.SqlDSP), databaseProject.SqlDSP);

			var setVarStatements = SetVarStatementFactory.CreateSetVarStatements(databaseProject.TargetDatabaseName, databaseProject.SandboxDatabaseProperties,
				databaseProject.Settings, true, databaseProject.ProjectFolder.FullName);
			// PackageVersion is defined as an empty SQLCMD variable, so any reference to
			// $(PackageVersion) in the combined script can resolve.
			setVarStatements += Environment.NewLine + ":setvar PackageVersion \"\"";
			// The order matters: the :setvar lines must come before the USE statement that reads
			// $(DatabaseName), and the migration log script runs before the inserts.
			var combined = string.Join(Environment.NewLine, setVarStatements, useStatement, migrationLogScript, insertStatementsScript);
			databaseProject.SandboxDatabaseProperties.ExecuteSqlCmdScript(combined);
		}

		/// <summary>
		/// Yields an insert for each file whose migration id is not yet in migrationVersions, or
		/// whose stored value differs from the current checksum. For example, a script already
		/// logged with an unchanged checksum yields nothing, while an edited one yields a new log
		/// row.
		/// </summary>
		private static IEnumerable<InsertStatement> _getInsertStatements(IDatabaseProject _databaseProject, List<FileInfo> projectFiles,
			IDictionary<Guid, string> migrationVersions)
		{
		    var intermediateOutputFiles = _databaseProject.GetIntermediateOutputFiles();
			foreach (var file in projectFiles)
			{
				var migration = MigrationFactory.CreateAndLoadMigration(file, _databaseProject.ProjectRootFolder, true, true, null,
					_databaseProject.SqlDSP, _databaseProject.Settings.DeployOnceUseSemver, MigrationType.DeployChanges, intermediateOutputFiles, false);

				string version;
				if (migrationVersions.TryGetValue(migration.MigrationId, out version))
				{
					// if the checksum matches, continue to the next script, as this one doesn't need to be marked
					if (migration.Checksum == version)
					{
						continue;
					}
				}

				yield return migration.CreateMigrationLogInsertStatement(_databaseProject.Settings.MigrationLogSchemaName,
					_databaseProject.Settings.MigrationLogTableName, _databaseProject.SqlDSP, _databaseProject.Settings.DeployOnceUseSemver, true);
			}
		}

		private static void _parseDeployChangesScripts(IEnumerable<FileInfo> projectFilesToParse, Entities.SqlDSP sqlDsp)
		{
			foreach (var file in projectFilesToParse)
			{
				TSqlScript script;
				bool rewrite;
				// The reader is disposed before the script is written back, so the file is no
				// longer held open when WriteFragmentToFile replaces it.
				using (var sr = new StreamReader(file.FullName))
				{
					Log.Debug(string.Format("Parsing Model Definition to ensure validity '{0}'...", file.Name));

					rewrite = RerunnableTSqlScriptParser.MakeScriptRerunnable(sr, sqlDsp, true, out script);
				}
				// A file is written back only when the parser reports that it changed the script.
				if (rewrite)
				{
					TSqlWriter.WriteFragmentToFile(script, file);
				}
				// This is logged for every parsed file, even when nothing was rewritten.
				Log.Debug("Changed file: " + file.FullName);
			}
		}

		/// <summary>
		/// Removes the settings and mapping files by exact, case-sensitive name.
		/// </summary>
		private static IEnumerable<FileInfo> _exceptExcludedFiles(IEnumerable<FileInfo> files)
		{
			return files.Where(x => x.Name != "FolderMappings.xml" && x.Name != "DatabaseSettings.xml");
		}
	}
}
