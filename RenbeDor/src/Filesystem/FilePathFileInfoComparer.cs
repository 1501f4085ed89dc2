/*
 * Compares FileInfo objects by full path, ignoring case, so that Except and lookups match entries
 * that describe the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RenbeDor.Filesystem
{
    /// <summary>
    /// Files are equal when their full paths are, ignoring case.
    /// </summary>
    public class FilePathFileInfoComparer : IEqualityComparer<FileInfo>
    {
        public bool Equals(FileInfo x, FileInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Equals(x.FullName, y.FullName, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(FileInfo obj)
        {
            // Hashes with the same case-insensitive rule as Equals, so "A.sql" and "a.sql" fall in
            // one bucket.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.FullName);
        }
    }
}
