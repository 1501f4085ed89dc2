/*
 * Writes the selected pending changes into the offline schema model directory. It leaves out the
 * migration log schema, table and view, and any object type not in the configured list. When the
 * sync creates or modifies files, the project raises a files-changed event with both lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenbeDor.Entities;
using RenbeDor.Events;
using RenbeDor.ProgressReporting;
using RenbeDor.SqlCompare;
using RenbeDor.Extensions;

namespace RenbeDor.Services
{
    public static class OfflineSchemaModelSyncService
    {
        public static void SyncToOfflineSchemaModelFromSandbox(IDatabaseProject databaseProject,
            IProgress<double> progress, ProgressReporterWrapper progressReporterWrapper)
        {
            var supportedObjectTypes =
                CompareObjectTypeReader.GetObjectTypesFromList(databaseProject.Settings.SyncToOfflineSchemaModelObjectTypes,
                    DefaultObjectTypes.SchemaModel);

            // The log objects are matched here by bare ObjectName, ignoring case, not by bracketed
            // qualified name. Object types are compared as the enum's ToString text against the
            // change's ObjectType string.
            var pendingStructuralChangesToSync = databaseProject.PendingChanges.Where(
                s => s.Selected &&
                (!(s.ObjectType == "Table" &&
                 s.ObjectName.Equals(databaseProject.Settings.MigrationLogTableName, StringComparison.InvariantCultureIgnoreCase)))
                 && (!(s.ObjectType == "Schema" &&
                   s.ObjectName.Equals(databaseProject.Settings.MigrationLogSchemaName, StringComparison.InvariantCultureIgnoreCase)))
                 && (!(s.ObjectType == "View" &&
                   s.ObjectName.Equals(databaseProject.Settings.MigrationLogViewName, StringComparison.InvariantCultureIgnoreCase)))
                && supportedObjectTypes.Select(ty => ty.ToString()).Contains(s.ObjectType)).ToList();

            // Returns before the progress stage is changed, so an empty selection leaves progress
            // and project files untouched.
            if (pendingStructuralChangesToSync.Count == 0)
            {
                return;
            }

            progressReporterWrapper.ProgressReporter.CurrentStage = ProgressStage.InitProjectSync;
            IList<FileInfo> newFiles;
            IList<FileInfo> modifiedFiles;
            DatabaseToProjectSyncService.SyncDatabaseWithProject(databaseProject,
                ProjectSyncType.OfflineSchemaModel,
                pendingStructuralChangesToSync, progressReporterWrapper, false,
                databaseProject.SchemaModelDirectory, false, supportedObjectTypes, false, databaseProject.Settings.SyncToOfflineSchemaModelBySchema ,out newFiles, out modifiedFiles);

            // The event is raised only when at least one file was created or modified.
            if (newFiles.Any() || modifiedFiles.Any())
            {
                var filesChangedArgs = new ProjectFilesChangedEventArgs(progress, newFiles, modifiedFiles, false, null, databaseProject.Settings);
                databaseProject.RaiseProjectFilesChanged(filesChangedArgs);
            }
        }
    }
}
