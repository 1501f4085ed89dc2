using System;
using System.IO;
using System.Linq;
using System.Text;

namespace RenbeDor.Filesystem
{
    public static class FileStringHelpers
    {
        /// <summary>
        /// Makes a value safe inside "..." on a command line: backslashes before the closing
        /// quote are doubled, so "C:\dir\" does not escape the quote.
        /// </summary>
        public static string EscapeCmdLineArg(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            var trimmed = value.TrimEnd('\\');
            return trimmed + new string('\\', (value.Length - trimmed.Length) * 2);
        }

        /// <summary>
        /// Escapes text for a TeamCity service message.
        /// </summary>
        public static string GetBuildSafeString(string text)
        {
            var sb = new StringBuilder();
            foreach (var c in text)
            {
                switch (c)
                {
                    case '|': sb.Append("||"); break;
                    case '\'': sb.Append("|'"); break;
                    case '[': sb.Append("|["); break;
                    case ']': sb.Append("|]"); break;
                    case '\r': sb.Append("|r"); break;
                    case '\n': sb.Append("|n"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The user name ("[current user]" stands for the logged-on user) with characters that
        /// are invalid in file names replaced by "-".
        /// </summary>
        public static string GetSafeUsernameForFileName(string userName)
        {
            if (userName == "[current user]")
            {
                userName = Environment.UserName;
            }
            var invalid = Path.GetInvalidFileNameChars();
            return new string(userName.Select(c => invalid.Contains(c) ? '-' : c).ToArray());
        }
    }
}
