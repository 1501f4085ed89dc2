/*
 * A file's directory, name and full name, the same members System.IO.FileInfo offers.
 */
using System.IO;

namespace RenbeDor
{
    public interface IFileInfo
    {
        DirectoryInfo Directory { get; }
        string Name { get; }
        string FullName { get; }
    }
}
