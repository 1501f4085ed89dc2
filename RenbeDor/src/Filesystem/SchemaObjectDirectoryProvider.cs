/*
 * Builds the declaration subfolder path under a project folder; the returned DirectoryInfo is
 * neither checked for existence nor created.
 */
using System.IO;

namespace RenbeDor.Filesystem
{
    public static class SchemaObjectDirectoryProvider
    {
        public const string DeclarationSubFolderName = "Foo";

        public static DirectoryInfo GetSchemaObjectSubDir(string projectFolder)
        {
            return new DirectoryInfo(Path.Combine(projectFolder, DeclarationSubFolderName));
        }
    }
}
