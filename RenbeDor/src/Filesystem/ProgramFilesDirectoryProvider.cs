/*
 * Resolves Program Files folder paths from Windows environment variables, choosing between the
 * 32-bit and native folders by process bitness and the WOW64 variables.
 */
using System;

namespace RenbeDor.Filesystem
{
    public static class ProgramFilesDirectoryProvider
    {
        public static string GetProgramFilesx86()
        {
            // A 64-bit process, or a 32-bit process under WOW64 where PROCESSOR_ARCHITEW6432 is
            // set, finds the 32-bit folder under ProgramFiles(x86).
            if (8 == IntPtr.Size || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        public static string GetProgramFilesArchitectureAgnostic()
        {
            // ProgramW6432 holds the native folder even inside a 32-bit process; without it, the
            // x86 suffix is stripped from ProgramFiles.
            string programFilesW6432 = Environment.GetEnvironmentVariable("ProgramW6432");
            if (!String.IsNullOrWhiteSpace(programFilesW6432))
            {
                return programFilesW6432;
            }

            return Environment.GetEnvironmentVariable("ProgramFiles").Replace(" (x86)", "");
        }

    }
}
