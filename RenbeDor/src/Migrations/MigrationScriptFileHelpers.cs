/*
 * Names, locates and hashes migration script files. The next script name comes from the last
 * deploy-once migration in a directory tree, as ordered by OrderedMigrationProvider. Its numeric
 * prefix is incremented and zero-padded, then joined with a local timestamp and a user name.
 * Script lookups search subfolders recursively and treat a missing directory as having no scripts.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.Properties;

namespace RenbeDor.Migrations
{
    public static class MigrationScriptFileHelpers
    {
        /// <summary>
        /// Width of the first prefix when no migration exists yet: four digits normally, three when
        /// semantic versioning is on.
        /// </summary>
        private const int DefaultMigrationScriptPrefixLength = 4;
        private const int DefaultMigrationScriptSemVerPrefixLength = 3;

        /// <summary>
        /// Gets the prefix of a file.
        /// 
        /// (Takes the filename before the first prefix delimiter. If none is present uses the name without its .sql extension, or null if it is not a .sql file)
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetFilePrefix(string fileName)
        {
            // Example: with no delimiter present, abc.sql gives abc and notes.txt gives null; the
            // .sql check ignores case.
            var delimeterIndex = fileName.IndexOfAny(TemplateConstants.FilenamePrefixDelimiters);
            if (delimeterIndex >= 0)
            {
                return fileName.Substring(0, delimeterIndex);
            }
            else if (fileName.EndsWith(".sql", StringComparison.OrdinalIgnoreCase))
            {
                return fileName.Substring(0, fileName.Length - 4);
            }
            return null;
        }
        

        public static string GetScriptChecksum(string text, Encoding encoding)
        {
            var message = encoding.GetBytes(text);

            var sha256 = new SHA256Managed();

            var hashValue = sha256.ComputeHash(message);
            // Yields the SHA-256 hash as 64 uppercase hex characters, with the dashes that
            // BitConverter inserts removed; the same text gives a different checksum under a
            // different encoding.
            return BitConverter.ToString(hashValue).Replace("-", String.Empty);
        }

        public static FileInfo CreateMigrationScriptFile(DirectoryInfo migrDir, FileInfo excludingFile, bool deployOnceUseSemver)
        {
            var fileName = GetNextMigrationScriptFileName(migrDir, excludingFile, deployOnceUseSemver);
            // The path is in the system temp folder, not in migrDir, and no file is created there.
            return new FileInfo(Path.Combine(Path.GetTempPath(), fileName));
        }

        public static string GetNextMigrationScriptFileName(DirectoryInfo migrDir, FileInfo excludingFile, bool deployOnceUseSemver)
        {
            var migrVersion = _getNextMigrationScriptFileNum(migrDir, excludingFile, deployOnceUseSemver);
            // Local time to the minute, so two names made in the same minute differ only by their
            // number.
            var time = String.Format("{0:yyyyMMdd-HHmm}", DateTime.Now);
            return migrVersion + "_" + time + "_" + FileStringHelpers.GetSafeUsernameForFileName("[current user]") + ".sql";
        }

        public static DirectoryInfo GetLastMigrationDir(DirectoryInfo withinMigrDir, bool deployOnceUseSemver, FileInfo excludingFile = null)
        {
            var lastMigrFile = _getLastMigrationFile(withinMigrDir, excludingFile, deployOnceUseSemver);
            if (lastMigrFile == null)
            {
                // With no migrations the search root itself is returned; otherwise the folder of
                // the last migration is returned, which may be a subfolder because the search is
                // recursive.
                return withinMigrDir;
            }
            return lastMigrFile.Directory;
        }

        public static IEnumerable<FileInfo> GetScriptsFromDirectory(DirectoryInfo dir)
        {

            return dir.Exists
                ? dir.EnumerateFiles("*.sql", SearchOption.AllDirectories)
                : Enumerable.Empty<FileInfo>();
        }

        public static IEnumerable<FileInfo> GetScriptsFromProjectSubfolder(string subFolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(subFolderName);
            if (!dir.Exists)
            {
                // Creating a missing folder makes the result simply empty for a new subfolder; a
                // relative name resolves against the current directory.
                dir.Create();
            }

            return GetScriptsFromDirectory(dir);
        }

        private static FileInfo _getLastMigrationFile(DirectoryInfo migrDir, FileInfo excludingFile, bool deployOnceUseSemver)
        {
            // A fresh DirectoryInfo reads existence now instead of relying on any state cached in
            // migrDir.
            if (!new DirectoryInfo(migrDir.FullName).Exists)
            {
                // This won't necessarily be there if we have just included migrations from data packages
                return null;
            }

            var migrationFilesToTest =
                OrderedMigrationProvider.GetOrderedDeployOnceMigrations(GetScriptsFromDirectory(migrDir), deployOnceUseSemver, null)
                    .Where(x => (excludingFile == null || !x.FullName.Equals(excludingFile.FullName, StringComparison.OrdinalIgnoreCase)));

            if (!migrationFilesToTest.Any())
            {
                return null;
            }

            // The last entry in OrderedMigrationProvider's order is taken as the latest migration.
            return migrationFilesToTest.Last();
        }

        private static string _getNextMigrationScriptFileNum(DirectoryInfo migrDir, FileInfo excludingFile, bool deployOnceUseSemver)
        {
            var lastMigrScriptFile = _getLastMigrationFile(migrDir, excludingFile, deployOnceUseSemver);
            if (lastMigrScriptFile == null)
            {
                var defaultLength = deployOnceUseSemver ? DefaultMigrationScriptSemVerPrefixLength : DefaultMigrationScriptPrefixLength;
                // The first migration gets 0001, or 001 when semantic versioning is on.
                return ("1").PadLeft(defaultLength, '0');
            }

            var fileName = lastMigrScriptFile.Name;
            var prefix = GetFilePrefix(fileName);
            int intVersion;
            // If the last file's prefix is missing or is not an integer, numbering stops with an
            // error that names that file.
            if (prefix == null || !int.TryParse(prefix, out intVersion))
                throw new Exception(string.Format(Resources.InvalidMigrationFilenameForNextFileError, fileName));
            var newIntVersion = ++intVersion;
            // Padding keeps the old prefix width: 0012 becomes 0013 and 0999 becomes 1000, while
            // 9999 becomes 10000 and the width grows.
            return newIntVersion.ToString().PadLeft(prefix.Length, '0');
        }
    }
}
