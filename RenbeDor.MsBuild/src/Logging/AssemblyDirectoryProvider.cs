/*
 * Finds the folder holding this assembly by turning its code-base URI into a local directory path.
 */
using System;
using System.IO;
using System.Reflection;

namespace RenbeDor.MsBuild.Logging
{
    internal static class AssemblyDirectoryProvider
    {
        /// <summary>
        ///     Returns the directory that contains the assembly.
        /// </summary>
        public static DirectoryInfo GetAssemblyDirectory()
        {
            var builder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            // Unescaping turns URI escapes such as %20 back into spaces before the directory part
            // is taken.
            return new DirectoryInfo(Path.GetDirectoryName(Uri.UnescapeDataString(builder.Path)));
        }
    }
}
