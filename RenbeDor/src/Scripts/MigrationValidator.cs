/*
 * Checks a list of migrations before a build in three steps: it loads and reference-checks them in
 * parallel, reports migrations that share an ID, then logs their order. Problems go to the MSBuild
 * logger as errors. When no logger is supplied, they are thrown as exceptions instead.
 */
using Microsoft.Build.Utilities;
using RenbeDor.Migrations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RenbeDor.Scripts
{
    public static class MigrationValidator
    {
        public static void ValidateAndLogMigrations(IList<Migration> migrations, bool isFiltered,
                                                    IDatabaseProject databaseProject, TaskLoggingHelper logger)
        {
            _parseSuppliedMigrations(migrations, isFiltered, databaseProject, logger);

            _checkForDuplicateMigrationIds(migrations, logger);

            _logMigrationOrder(migrations, isFiltered, logger);
        }

        private static void _logMigrationOrder(IEnumerable<Migration> migrations, bool isFiltered,
                                               TaskLoggingHelper logger)
        {
            // The heading is written only for an unfiltered run, but the per-migration lines below
            // are written either way.
            if (!isFiltered)
            {
                logger.LogMessageFromText("MIGRATION ORDER", Microsoft.Build.Framework.MessageImportance.Low);
            }

            foreach (var migr in migrations)
            {
                // A migration with an index logs as "3. folder/file.sql", and one without logs as
                // "Parsed: folder/file.sql".
                var strToLog = migr.Index.HasValue
                                   ? string.Format("{1}. {0}", migr.SubPath, migr.Index)
                                   : string.Format("Parsed: {0}", migr.SubPath);
                logger?.LogMessageFromText(strToLog, Microsoft.Build.Framework.MessageImportance.Low);
            }
        }

        private static void _checkForDuplicateMigrationIds(IList<Migration> migrations, TaskLoggingHelper logger)
        {
            var dupeIdsQuery = from migr in migrations
                               group migr by migr.MigrationId into g
                               where g.Count() > 1
                               select g.Key;

            var dupeIdsList = dupeIdsQuery.ToList();

            // For each repeated ID, the first migration in list order is treated as the owner and
            // every later one is reported against it. Three files sharing an ID therefore produce
            // two errors.
            foreach (var dupeMigrId in dupeIdsList)
            {
                // assume the first matching migration is valid and the rest aren't
                var firstMatchingMigration = migrations.First(migr => migr.MigrationId.Equals (dupeMigrId));
                var matchingMigrations = from migr in migrations
                                         where migr.MigrationId.Equals(dupeMigrId)
                                         select migr;
                foreach (var dupeMigrIdMigration in matchingMigrations) {
                    if(dupeMigrIdMigration != firstMatchingMigration)
                    
                        {
                                var errorMessage = "The Migration ID in this script file (" + dupeMigrIdMigration.SubPath + ") duplicates that of another migration (" + firstMatchingMigration.SubPath + "). To assign a unique ID to the migration, open the file in Visual Studio, remove the <Migration /> tag, save and click 'Insert Metadata'.";
                                if (logger != null)
                                {
                                    logger.LogError("", "", "", dupeMigrIdMigration.MigrationFile.FullName, 0, 0, 0, 0, errorMessage);
                                }
                                else
                                {
                                    // With no logger, the first duplicate found ends the check by
                                    // throwing.
                                    throw new System.Exception("Error in migration script '" + dupeMigrIdMigration.MigrationFile.Name + "': " + errorMessage);
                                }

                        }
                }
            }
        }

        private static void _parseSuppliedMigrations(IEnumerable<Migration> migrations, bool isFiltered,
                                                      IDatabaseProject databaseProject, TaskLoggingHelper logger)
        {
            if (!isFiltered)
            {
                logger.LogMessageFromText("Parsing migrations...", Microsoft.Build.Framework.MessageImportance.Low);
            }

            ConcurrentBag<Exception> exceptions = new ConcurrentBag<Exception>();
            // Each migration is handled on a worker thread. Failures are collected in a
            // thread-safe bag rather than thrown, so one bad migration doesn't stop the others
            // from being processed.
            Parallel.ForEach(migrations, migr =>
            {
                try
                {
                    // Migrations holding only metadata are loaded fully here, and a filtered run
                    // passes no index.
                    if (migr.IsMetaDataLoadedOnly)
                    {
                        MigrationLoader.Load(migr, loadRawScript: false, logger: logger, sqlDsp: migr.SqlDsp, index: isFiltered ? null : migr.Index);
                    }

                    // Parseable migrations have their database references checked against the
                    // project's target database. An unparseable migration raises an exception only
                    // when there is no logger.
                    if (!migr.IsUnparseable)
                    {
                        migr.CheckDatabaseReferences(databaseProject.TargetDatabaseName, logger,
                                                      databaseProject.Settings.BuildOptionSkipThreePartNameCheck);
                    }
                    else if (migr.IsUnparseable && logger == null)
                    {
                        throw new Exception("Error: " + migr.SubPath + " cannot be parsed.");
                    }
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            });
            // All collected failures are rethrown together once every migration has been
            // processed, so the caller sees each one.
            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }
    }
}
