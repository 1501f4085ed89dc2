using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using RenbeDor.Entities;
using RenbeDor.PendingChanges;
using RenbeDor.SqlCompare;

namespace RenbeDor.Services
{
    /// <summary>
    /// Writes the selected differences into a scripts folder through the comparison's
    /// folder-synchronization actions: one .sql file is created, updated or deleted per object.
    /// </summary>
    public static class ScriptFolderBuilder
    {
        /// <summary>
        /// Side 2 of the differences is the scripts folder. Files that already exist stay where
        /// they are. A new file goes under its schema folder when organiseFilesBySchema is set
        /// ("dbo\Stored Procedures\Proc.sql" rather than "Stored Procedures\dbo.Proc.sql"), and a
        /// DeployChanges object of a type outside the project's DeployChanges types goes to the
        /// project's unsupported folder instead of the destination.
        /// </summary>
        public static void BuildFromDifferences(IDatabaseProject databaseProject, ProjectSyncType syncType, IDatabaseDifferences differences, IComparisonOptions options, bool organiseFilesBySchema, DirectoryInfo destinationFolder, IEnumerable<PendingChange> pendingChanges)
        {
            var folderDataSource = ComparisonFactory.CreateFolderDataSource(destinationFolder.FullName);
            folderDataSource.RefreshFromPath();

            var comparison = ComparisonFactory.CreateComparison();
            comparison.BuildFromDifferences(differences, options, true, folderDataSource.DatabaseInformation);
            var actions = comparison.ScriptSynchronizationActions;

            var supportedObjectTypes = syncType == ProjectSyncType.DeployChanges
                ? CompareObjectTypeReader.GetObjectTypesFromList(databaseProject.Settings.DeployChangesImportObjectTypes, DefaultObjectTypes.DeployChanges)
                : null;

            foreach (var action in actions.SynchronizationActions.Values)
            {
                // The engine gives paths relative to the folder, with Windows separators.
                var relativePath = action.FileName.Replace('\\', Path.DirectorySeparatorChar);
                if (Path.IsPathRooted(relativePath))
                {
                    relativePath = relativePath.Substring(destinationFolder.FullName.TrimEnd(Path.DirectorySeparatorChar).Length).TrimStart(Path.DirectorySeparatorChar);
                }

                var existingFile = new FileInfo(Path.Combine(destinationFolder.FullName, relativePath));
                if (existingFile.Exists)
                {
                    action.FileName = existingFile.FullName;
                    continue;
                }

                if (organiseFilesBySchema)
                {
                    relativePath = _getSchemaFirstPath(relativePath);
                }
                var rootFolder = supportedObjectTypes != null && !supportedObjectTypes.Contains(action.ObjectType)
                    ? databaseProject.DeployChangesUnsupportedDirectory
                    : destinationFolder;
                action.FileName = Path.Combine(rootFolder.FullName, relativePath);
            }

            actions.Check();
            actions.Execute();
        }

        /// <summary>
        /// "Stored Procedures\dbo.Proc.sql" gives "dbo\Stored Procedures\Proc.sql". A file name
        /// without a schema part ("Security\Schemas\Sales.sql") is kept as it is.
        /// </summary>
        private static string _getSchemaFirstPath(string relativePath)
        {
            var fileName = Path.GetFileName(relativePath);
            if (fileName.Count(c => c == '.') < 2)
            {
                return relativePath;
            }
            var schemaLength = fileName.IndexOf('.');
            return Path.Combine(fileName.Substring(0, schemaLength), Path.GetDirectoryName(relativePath), fileName.Substring(schemaLength + 1));
        }
    }
}
