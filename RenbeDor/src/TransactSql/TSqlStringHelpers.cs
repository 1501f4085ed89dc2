/*
 * String helpers for T-SQL text: removing square brackets around identifiers, and centring text
 * with padding, either plainly or as a SQL line comment.
 */
namespace RenbeDor.TransactSql
{
    public static class TSqlStringHelpers
    {
        public static string UnquoteIdentifier(string quotedIdentifier)
        {
            return quotedIdentifier.TrimStart('[').TrimEnd(']');
        }

        public static string PadBoth(this string input, int totalWidth, char padChar = ' ')
        {
            // Example: "abc" with width 9 gives 9 - 6/2 = 6, so PadLeft gives three leading spaces
            // and PadRight fills the result out to "   abc   ".
            var paddingLength = totalWidth - (totalWidth - input.Length) / 2;
            return input.PadLeft(paddingLength, padChar).PadRight(totalWidth, padChar);
        }

        public static string PadSqlComment(this string input, int totalWidth = Reports.MigrationConstants.SCRIPT_COMMENT_TOTAL_WIDTH, char padChar = '-')
        {
            var paddingLength = totalWidth - (totalWidth - input.Length) / 2;
            return "--" + input.PadLeft(paddingLength - 2, padChar).PadRight(totalWidth - 2, padChar);
        }
    }
}
