/*
 * Gets the product version text from the version information of the file the executing assembly
 * was loaded from.
 */
using System.Diagnostics;
using System.Reflection;

namespace RenbeDor
{
    public static class VersionNumberProvider
    {
        internal static string GetProductVersionNumber()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
        }
    }
}
