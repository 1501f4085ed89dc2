using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenbeDor.Comparison;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.Migrations;
using RenbeDor.PendingChanges;
using RenbeDor.ProgressReporting;
using RenbeDor.Connections;

namespace RenbeDor.Services
{
    /// <summary>
    /// Brings a project folder into line with the schema of the sandbox or shadow database, then
    /// updates the project's file list.
    /// </summary>
    public static class DatabaseToProjectSyncService
    {
        /// <summary>
        /// Performs a close of a Database Project folder's state to a SQL source. The Source could be a database on the Sandbox or Shadow database.
        /// The project is altered to match the schema, and any files which can be dragged into continuous migrations are.
        /// </summary>
        /// <param name="databaseProject">The database project to bring into alignment</param>
        /// <param name="syncType">The type of Sync operation to perform(merge/destroy)</param>
        /// <param name="pendingChanges">The list of pending changes that should be brought in.</param>
        /// <param name="progressReporterWrapper">A tool for reporting progress - whether through the ProgressBar in the API, or within the command line build</param>
        /// <param name="syncFromShadow">Should we sync from the Shadow, or the Sandbox? If true, the Shadow.</param>
        /// <param name="destinationFolder">The destination Folder, which contains the equivalent of a database project.</param>
        /// <param name="doWritabilityCheck">Should we check whether all files in the destination are writeable before we sync (used as a stop-gap for SolutionTasks support)</param>
        /// <param name="supportedObjectTypes">A list of database types which should be supported for database synchronization</param>
        /// <param name="markAsDeployed">Normally false, but can be true for backwards-compatibility with prior versions of RenbeDor, which only had continuous migration.</param>
        /// <param name="organiseFilesBySchema">If True, files are organised by schema. If false, files are organised by object type.</param>
        /// <param name="newFiles">The new files which have been added to the output</param>
        /// <param name="modifiedFiles">Files in the project which have been modified to be in the right state</param>
        public static void SyncDatabaseWithProject(IDatabaseProject databaseProject, ProjectSyncType syncType, IEnumerable<PendingChange> pendingChanges, ProgressReporterWrapper progressReporterWrapper, bool syncFromShadow, DirectoryInfo destinationFolder, bool doWritabilityCheck, DatabaseObjectType[] supportedObjectTypes, bool markAsDeployed, bool organiseFilesBySchema, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles)
        {
            if (!destinationFolder.Exists)
            {
                destinationFolder.Create();
            }

            // Runs before any file is touched. A single read-only file anywhere under the
            // destination aborts the whole sync.
            if (doWritabilityCheck)
            {
                // Handle the case that the SchemaObjects subfolder has readonly files
                if (destinationFolder.GetFiles("*.*", SearchOption.AllDirectories).Where(x => x.Attributes.HasFlag(FileAttributes.ReadOnly)).Count() != 0)
                {
                    throw new Exception("There are one or more read-only files within your Schema Objects subfolder. This may be because the files are not checked-out for editing. Unfortunately, RenbeDor currently requires that the contents are writeable prior to synchronization.\r\n\r\nPlease Check Out all files within the Schema Objects subfolder prior to performing the Synchronize command.");
                }
            }

            // This snapshot is taken before the comparison writes files, so the importer can tell
            // new files from modified ones. The database info xml file is excluded.
            var existingFiles = destinationFolder.GetFiles("*.*", SearchOption.AllDirectories)
                                                 .Where(file => file.Name != "ZalriLioDatabaseInfo.xml")
                                                 .ToList<FileInfo>();

            // Stays null if metadata creation throws, so the finally block knows whether there is
            // anything to delete.
            FileInfo metadataFile = null;

            // Create temp metadata file in the destination folder
            DirectoryInfo currentFolder = databaseProject.ProjectFolder;
            try
            {
                // ProjectFolder is pointed at the destination only while the metadata file is
                // created and the comparison runs. The finally block always restores it.
                databaseProject.ProjectFolder = destinationFolder;
                metadataFile = DatabaseProjectMetadataGenerator.CreateProjectMetadataFile(databaseProject);

                IConnProperties sync_source = (syncFromShadow) ? databaseProject.ShadowDatabaseProperties : databaseProject.SandboxDatabaseProperties;

                ProjectComparisonService.CompareWithProject(databaseProject,
                                                            syncType,
                                                            pendingChanges,
                                                            progressReporterWrapper,
                                                            destinationFolder,
                                                            supportedObjectTypes,
                                                            markAsDeployed,
                                                            organiseFilesBySchema,
                                                            sync_source);
            }
            finally
            {
                // Delete the temp file incl. if there was an exception thrown
                try
                {
                    if (metadataFile != null)
                    {
                        // Delete failures are swallowed so they neither hide an exception from the
                        // comparison nor skip restoring ProjectFolder.
                        metadataFile.Delete();
                    }
                }
                catch
                {
                    // ignore delete errors
                }

                // The project model import below runs with the original ProjectFolder restored.
                databaseProject.ProjectFolder = currentFolder;
            }

            // This method determines whether changes in the filesystem brought about
            // by the compare should be added or removed to/from the project.
            ProjectModelImporter.ImportProjectModel(databaseProject, progressReporterWrapper, destinationFolder, markAsDeployed, existingFiles, out newFiles, out modifiedFiles);
        }
    }
}
