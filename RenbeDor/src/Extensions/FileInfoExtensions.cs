using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace RenbeDor.Extensions
{
    public static class FileInfoExtensions
    {
        /// <summary>
        /// True while another process holds the file open for writing.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// Waits until the file is no longer locked or the timeout has passed.
        /// </summary>
        public static void WaitForUnlock(FileInfo file, int timeoutMilliseconds)
        {
            var waitUntil = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (IsFileLocked(file) && DateTime.UtcNow < waitUntil)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The path of the file relative to basePath, with no leading separator, e.g.
        /// "Migrations\0001_Create.sql". A file outside basePath gets ".." parts.
        /// </summary>
        public static string GetSubPath(this FileInfo file, string basePath)
        {
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var baseParts = Path.GetFullPath(basePath).Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var fileParts = file.FullName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var common = 0;
            while (common < baseParts.Length && common < fileParts.Length - 1
                && string.Equals(baseParts[common], fileParts[common], StringComparison.OrdinalIgnoreCase))
            {
                common++;
            }
            var parts = Enumerable.Repeat("..", baseParts.Length - common).Concat(fileParts.Skip(common));
            return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        public static string GetSubPath(this FileInfo file, DirectoryInfo baseDirectory)
        {
            return file.GetSubPath(baseDirectory.FullName);
        }
    }
}
