/*
 * Synchronizes a database project from its sandbox through the shadow database, optionally
 * applying the result. The main overload reloads migrations and stops if the shadow no longer
 * matches them. It then runs the sandbox-to-shadow-and-project sync, raises a files-changed event,
 * and refreshes when application is requested. The other overload wraps it and turns the generated
 * migration into a file path and SQL text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using RenbeDor.Entities;
using RenbeDor.Events;
using RenbeDor.ProgressReporting;

namespace RenbeDor.Services
{
    public static class DatabaseProjectSyncService
    {
        public static bool Synchronize(
            IDatabaseProject databaseProject,
            bool generateScriptOnly,
            bool applyMigrationsFromProject,
            IProgress<double> progress,
            ProgressReporter progressHandler,
            out string generatedMigrationFilePath,
            out string generatedMigrationSql,
            out IList<FileInfo> newFiles,
            out IList<FileInfo> modifiedFiles)
        {
            Migration generatedMigration;
            var result = Synchronize(databaseProject, generateScriptOnly, applyMigrationsFromProject, progress, progressHandler, out generatedMigration, out newFiles, out modifiedFiles);

            // Both out strings are null when the sync generated no migration.
            if (generatedMigration != null)
            {
                generatedMigrationFilePath = generatedMigration.MigrationFile.FullName;
                generatedMigrationSql = generatedMigration.GetSqlString(reparseFromSqlBuilder: true);
                return result;
            }

            generatedMigrationFilePath = null;
            generatedMigrationSql = null;
            return result;
        }

        public static bool Synchronize(
            IDatabaseProject databaseProject,
            bool generateScriptOnly,
            bool applyMigrationsFromProject,
            IProgress<double> progress,
            ProgressReporter progressHandler,
            out Migration generatedMigration,
            out IList<FileInfo> newFiles,
            out IList<FileInfo> modifiedFiles)
        {
            // Reset first so stage and status start fresh for this run.
            progressHandler.Reset();
            progressHandler.CurrentStage = ProgressStage.PreSyncCheck;
            progressHandler.CurrentStatus = "Validating project consistency...";
            Migrations.DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, null, null, false);
            // A script-only run is checked against BaselineMigrations, and a full run against all
            // Migrations.
            var usedMigrations = !generateScriptOnly ? databaseProject.Migrations : databaseProject.BaselineMigrations;
            // Any deploy type other than None means the shadow differs from the chosen migrations,
            // so this method throws before syncing anything.
            if (ShadowDeployTypeProvider.GetDeployTypeForShadow(databaseProject, usedMigrations) !=
                DeployType.None)
            {
                throw new Exception("One or more migrations have changed. Please refresh the list of pending changes and re-attempt synchronization.");
            }

            bool deployShadow = SandboxShadowProjectSyncService.SyncSandboxToShadowAndProject(databaseProject, 
                generateScriptOnly, 
                progress, 
                progressHandler, 
                out newFiles, 
                out modifiedFiles, 
                out generatedMigration);
            // Script-only runs return true without raising the event or refreshing.
            if (generateScriptOnly)
            {
                return true;
            }

            // The event fires only when files were written or changed; listeners get a
            // NullProgress, so their work reports nothing to the caller's progress.
            if (newFiles.Count > 0 || modifiedFiles.Count > 0)
            {
                var args = new ProjectFilesChangedEventArgs(
                    new NullProgress<double>(),
                    newFiles,
                    modifiedFiles,
                    applyMigrationsFromProject,
                    generatedMigration,
                    databaseProject.Settings);
                databaseProject.RaiseProjectFilesChanged(args);
            }
            // Without application the refresh is skipped, yet the method still returns true below.
            if (!applyMigrationsFromProject)
            {
                deployShadow = false;
            }
            if (deployShadow)
            {
                RefreshService.Refresh(
                    databaseProject, 
                    progressHandler, 
                    new NullProgress<double>(), 
                    true,
                    null,
                    "",
                    null);
            }
            // True when the refresh ran or application was not requested. False when application
            // was requested but the sync returned false.
            return deployShadow || !applyMigrationsFromProject;
        }
    }
}
