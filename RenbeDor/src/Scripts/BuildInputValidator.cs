/*
 * Static entry point receiving a build's output file and script file filter.
 */
using System.Collections.Generic;
using System.IO;

namespace RenbeDor.Scripts
{
    public static class BuildInputValidator
    {
        public static void AssertBuildInputValid(FileInfo outputFile, IList<FileInfo> scriptFileFilter)
        {
        }
    }
}
