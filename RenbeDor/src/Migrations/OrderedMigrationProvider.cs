/*
 * Orders deploy-once script files. In semver mode they are sorted by parsed folder version, then
 * by parsed file-name prefix, then by full path. Otherwise they are sorted by file name alone, so
 * folders play no part.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenbeDor.Entities;
using RenbeDor.Extensions;

namespace RenbeDor.Migrations
{
    public static class OrderedMigrationProvider
    {
        public static IEnumerable<FileInfo> GetOrderedDeployOnceMigrations(IEnumerable<FileInfo> unorderedMigrationFiles, bool deployOnceUseSemver, IEnumerable<DirectoryInfo> orderedSemverDirectories = null)
        {
            if (deployOnceUseSemver)
            {
                // The input is materialised once because it is enumerated three times below.
                var unorderedMigrationsList = unorderedMigrationFiles as IList<FileInfo> ?? unorderedMigrationFiles.ToList();
                // Each distinct folder name is parsed only once, and the parsed values are then
                // looked up during sorting.
                var semVersionMap = unorderedMigrationsList.Select(o => o.Directory.Name).Distinct().ToDictionary(o => o, o => o.TryParseSemVer());
                var filePrefixMap = unorderedMigrationsList.ToDictionary(o => o, o => o.Name.TryParseFilePrefix());

                return unorderedMigrationsList
                    .OrderBy(o => semVersionMap[o.Directory.Name])
                    .ThenBy(o => filePrefixMap[o])
                    .ThenBy(y => y.FullName);
            }
            
            // A plain string sort on names only puts numeric prefixes in numeric order when they
            // share a width: "0002_x.sql" sorts before "0010_y.sql", but "2_x.sql" sorts after
            // "10_y.sql".
            return unorderedMigrationFiles.OrderBy(x => x.Name);
        }
    }
}
