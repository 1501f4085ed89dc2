using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenbeDor.Filesystem
{
    public static class DirectoryComparisonHelpers
    {
        /// <summary>
        /// Files in after whose path is not in before.
        /// </summary>
        public static IEnumerable<FileInfo> CompareDirsForNewFiles(IList<FileInfo> before, List<FileInfo> after)
        {
            return after.Except(before, new FilePathFileInfoComparer());
        }

        /// <summary>
        /// Files in both lists whose size or last write time changed. The before entries
        /// hold the attributes read when they were listed.
        /// </summary>
        public static IEnumerable<FileInfo> CompareDirsForChangedFiles(IList<FileInfo> before, List<FileInfo> after)
        {
            var comparer = new FilePathFileInfoComparer();
            foreach (var afterFile in after)
            {
                var beforeFile = before.FirstOrDefault(x => comparer.Equals(x, afterFile));
                if (beforeFile == null) continue;
                if (beforeFile.Length != afterFile.Length || beforeFile.LastWriteTimeUtc != afterFile.LastWriteTimeUtc)
                {
                    yield return afterFile;
                }
            }
        }
    }
}
