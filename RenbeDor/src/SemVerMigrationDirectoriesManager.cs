/*
 * Works out semantic versions for a project's migrations from two sources: leaf subfolders of the
 * migrations directory whose names parse as versions, and the ContainingVersion values in the
 * project's migration list. GetNextMigrationVersionWithFolder combines the project's
 * AssemblyVersion with the newest version folder to pick the version and folder for the next
 * migration. The next-version and next-folder getters each recompute this, rescanning the disk
 * every time.
 */
using System;
using System.IO;
using System.Linq;
using RenbeDor.Entities;
using RenbeDor.Extensions;

namespace RenbeDor
{
    internal class SemVerMigrationDirectoriesManager
    {
        private readonly IDatabaseProject _databaseProject;

        public SemVerMigrationDirectoriesManager(IDatabaseProject databaseProject)
        {
            _databaseProject = databaseProject;
        }

        public IOrderedEnumerable<DirectoryInfo> GetMigrationSemVerDirectoriesOrdered()
        {
            // Only direct children that have no subfolders and whose name TryParseSemVer accepts
            // are counted. For example, folders "1.0.0", "1.2.0" and "scripts" yield the first
            // two.
            var semVerSubDirectories =
                _databaseProject.MigrationsDirectory.EnumerateDirectories("*", SearchOption.TopDirectoryOnly)
                    .Where(
                        x =>
                            !x.EnumerateDirectories().Any() &&
                            x.Name.TryParseSemVer() != null
                    );

            // Sorted by the parsed SemVersion rather than by the text of the folder name.
            return semVerSubDirectories.OrderBy(y => SemVersion.Parse(y.Name, false));
        }

        public SemVersion GetMigrationVersion()
        {
            var dir = GetLastMigrationDir();
            // Null when no version folder exists, which GetNextMigrationVersionWithFolder treats
            // as no folder found.
            if (dir == null) return null;
            return SemVersion.Parse(dir.Name, false);
        }

        private DirectoryInfo GetLastMigrationDir()
        {
            return GetMigrationSemVerDirectoriesOrdered().LastOrDefault();
        }

        public SemVersion GetLastMigrationVersion()
        {
            // Returns the last DeployOnce migration in project list order that has a
            // ContainingVersion, or null if there is none.
            return _databaseProject.Migrations.LastOrDefault(migr =>
                migr.MigrationType == MigrationType.DeployOnce && migr.ContainingVersion != null)?.ContainingVersion;
        }

        public SemVersion GetBaselineVersion()
        {
            // Returns the ContainingVersion of the first migration in list order that has one, or
            // null.
            return _databaseProject.Migrations.FirstOrDefault(migr => migr.ContainingVersion != null)?.ContainingVersion;
        }

        public SemVersion GetNextMigrationVersion()
        {
            return GetNextMigrationVersionWithFolder().Item1;
        }

        public DirectoryInfo GetNextFolderToUseForSemVersion()
        {
            return GetNextMigrationVersionWithFolder().Item2;
        }

        //Returns Version to create and folder to create it in
        private Tuple<SemVersion, DirectoryInfo> GetNextMigrationVersionWithFolder()
        {
            DirectoryInfo migrationDirectory = null;

            //Start off with the version in the ProjectSettings.xml
            var semVersion = _databaseProject.AssemblyVersion;

            //Then get the latest directory
            var lastMigrationDir = GetLastMigrationDir();
            var migrationSemVer = GetMigrationVersion();

            //if a migration directory was actually found
            if (migrationSemVer != null)
            {
                // The newest folder wins when AssemblyVersion is not above it, or when
                // HasSameBaseVersion holds for the two. For example, AssemblyVersion 1.2.0 with
                // folder 1.3.0 gives 1.3.0 and that folder. AssemblyVersion 2.0.0 with folder
                // 1.3.0 gives 2.0.0 with no folder chosen yet, unless HasSameBaseVersion holds for
                // them.
                if (semVersion != null)
                {
                    var hasBaseVersion = SemVersion.HasSameBaseVersion(migrationSemVer, semVersion);
                    if (semVersion <= migrationSemVer || hasBaseVersion)
                    {
                        semVersion = migrationSemVer;
                        migrationDirectory = lastMigrationDir;
                    }
                }
                else
                {
                    semVersion = migrationSemVer;
                    migrationDirectory = lastMigrationDir;
                }
            }

            //defaults to 1.0.0 if all else fails
            if (semVersion == null)
            {
                // With neither an AssemblyVersion nor a version folder, the result is 1.0.0.
                semVersion = new SemVersion(1, 0, 0, "", "");
            }

            // When the existing folder was not chosen, this returns a DirectoryInfo for a folder
            // named after the version, for example "<migrations>\2.0.0". Constructing it does not
            // create the folder on disk.
            if (migrationDirectory == null)
            {
                migrationDirectory = new DirectoryInfo(Path.Combine(_databaseProject.MigrationsDirectory.FullName,
                    semVersion.ToString()));
            }

            return new Tuple<SemVersion, DirectoryInfo>(semVersion, migrationDirectory);
        }
    }
}
