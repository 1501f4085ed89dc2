/*
 * Adapts a FileInfo to IFileInfo by forwarding Directory, Name and FullName to the wrapped
 * instance, so callers can depend on the interface rather than on the file system class.
 */
using System.IO;

namespace RenbeDor
{
    public class FileInfoWrapper : IFileInfo
    {
        readonly FileInfo fileInfo;
        public FileInfoWrapper(FileInfo fileInfo)
        {
            this.fileInfo = fileInfo;
        }

        public DirectoryInfo Directory
        {
            get { return fileInfo.Directory; }
        }

        public string Name
        {
            get { return fileInfo.Name; }
        }

        public string FullName
        {
            get { return fileInfo.FullName; }
        }
    }
}
