using System;
using System.Text;
using RenbeDor.Entities;
using RenbeDor.Migrations;

namespace RenbeDor.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text between the first startToken at or after startIndex and the next endToken.
        /// Never null: "" when either token is missing.
        /// </summary>
        public static string Between(string source, string startToken, string endToken, int startIndex, bool trimResult, bool excludeTokens, bool ignoreCase)
        {
            if (source == null) return "";
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var start = source.IndexOf(startToken, startIndex, comparison);
            if (start < 0) return "";
            var end = source.IndexOf(endToken, start + startToken.Length, comparison);
            if (end < 0) return "";
            var result = excludeTokens
                ? source.Substring(start + startToken.Length, end - start - startToken.Length)
                : source.Substring(start, end + endToken.Length - start);
            return trimResult ? result.Trim() : result;
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, compared as given.
        /// </summary>
        public static string ReplaceString(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            var sb = new StringBuilder();
            var previousIndex = 0;
            var index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str, previousIndex, index - previousIndex);
                sb.Append(newValue);
                previousIndex = index + oldValue.Length;
                index = str.IndexOf(oldValue, previousIndex, comparison);
            }
            sb.Append(str, previousIndex, str.Length - previousIndex);
            return sb.ToString();
        }

        /// <summary>
        /// The first length characters, or the whole string if it is shorter.
        /// </summary>
        public static string Left(this string str, int length)
        {
            return str.Length <= length ? str : str.Substring(0, Math.Max(length, 0));
        }

        /// <summary>
        /// The text after the first occurrence of token, or "" if it is absent.
        /// </summary>
        public static string After(this string str, string token)
        {
            var index = str.IndexOf(token, StringComparison.Ordinal);
            return index < 0 ? "" : str.Substring(index + token.Length);
        }

        /// <summary>
        /// Backslash-escapes the markdown emphasis, code, link and table characters. HTML tags in
        /// the text are left as they are.
        /// </summary>
        public static string EscapeMarkdown(this string str)
        {
            var sb = new StringBuilder();
            foreach (var c in str)
            {
                if ("\\`*_[]#|".IndexOf(c) >= 0)
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The version a folder name stands for, or null if it is not one.
        /// </summary>
        public static SemVersion TryParseSemVer(this string str)
        {
            SemVersion version;
            return SemVersion.TryParse(str, out version) ? version : null;
        }

        /// <summary>
        /// The numeric prefix of a migration file name (as MigrationScriptFileHelpers.GetFilePrefix
        /// finds it), or null.
        /// </summary>
        public static int? TryParseFilePrefix(this string fileName)
        {
            var prefix = MigrationScriptFileHelpers.GetFilePrefix(fileName);
            int number;
            if (prefix != null && int.TryParse(prefix, out number))
            {
                return number;
            }
            return null;
        }
    }
}
