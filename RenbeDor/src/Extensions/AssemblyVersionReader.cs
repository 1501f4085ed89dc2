using System.IO;
using System.Text.RegularExpressions;
using RenbeDor.Entities;

namespace RenbeDor.Extensions
{
    public static class AssemblyVersionReader
    {
        private static readonly Regex AssemblyVersionRegex = new Regex(
            @"^\s*\[\s*assembly\s*:\s*(System\.Reflection\.)?AssemblyVersion(Attribute)?\s*\(\s*""(?<major>\d+)(\.(?<minor>\d+))?(\.(?<patch>\d+))?",
            RegexOptions.Multiline);

        /// <summary>
        /// Major.minor.build of the [assembly: AssemblyVersion] in Properties\AssemblyInfo.cs under
        /// the project root ("*" and missing parts count as 0). Null when the file or the
        /// attribute is absent.
        /// </summary>
        public static SemVersion GetVersionFromAssemblyInfo(DirectoryInfo projectRoot)
        {
            var assemblyInfo = new FileInfo(Path.Combine(projectRoot.FullName, "Properties", "AssemblyInfo.cs"));
            if (!assemblyInfo.Exists)
            {
                return null;
            }

            var match = AssemblyVersionRegex.Match(File.ReadAllText(assemblyInfo.FullName));
            if (!match.Success)
            {
                return null;
            }

            return new SemVersion(_part(match, "major"), _part(match, "minor"), _part(match, "patch"));
        }

        private static int _part(Match match, string name)
        {
            return match.Groups[name].Success ? int.Parse(match.Groups[name].Value) : 0;
        }
    }
}
