/*
 * Extracts the first SQL Server error from deployment log text into a summary. The summary holds
 * the line after the "Msg n, Level n, State n" header as the description, the line number that the
 * header reports, and the position of the header within the log.
 */
using System.IO;
using System.Text.RegularExpressions;
using RenbeDor.Entities;
using RenbeDor.Extensions;

namespace RenbeDor
{
    public static class DeploymentErrorParser
    {        
        public static bool TryCreateSummary(string logText, out DeploymentErrorSummary deploymentErrorSummary)
        {
            //172
            //Msg 15013, Level 16, State 1, Line 173
            //xxxxx
            //177
            
            var regexpStatement = new Regex(@"(Msg \d+, Level \d+, State \d+[^\r\n]*)\r?\n?([^\r\n]*)");
            // Group 1 is the header up to the line break, and group 2 is the following line. Only
            // the first match is used, so any later errors in the log are ignored.
            var matchStatement = regexpStatement.Match(logText);

            if (matchStatement.Success)
            {
                var errorLine = matchStatement.Groups[1].Value;

                deploymentErrorSummary = new DeploymentErrorSummary
                {
                    Description = matchStatement.Groups[2].Value,
                    FileLine = _getFileLineNumber(errorLine),
                    LogLine = _getLogLineNumber(errorLine, logText)
                };
                return true;
            }

            deploymentErrorSummary = null;
            return false;
        }

        /// <summary>
        /// Returns the number after "Line " in the header, or null when that text is absent or the
        /// number does not fit in an int.
        /// </summary>
        private static int? _getFileLineNumber(string errorLine)
        {
            var regexpStatement = new Regex(@"Line (\d+)");
            var matchStatement = regexpStatement.Match(errorLine);

            int lineNumber;
            if (matchStatement.Success &&
                int.TryParse(matchStatement.Groups[1].Value, out lineNumber))
            {
                return lineNumber;
            }

            return null;
        }

        /// <summary>
        /// Returns the 1-based log line that equals the header exactly, or null. The regex group
        /// stops before any \r and ReadLine strips line endings, so the two compare equal. If the
        /// header starts partway through a log line, no line matches and the result is null.
        /// </summary>
        private static int? _getLogLineNumber(string errorLine, string logText)
        {
            using (var stringReader = new StringReader(logText))
            {
                int lineNumber = 0;
                string line;
                while ((line = stringReader.ReadLine()) != null)
                {
                    lineNumber++;

                    if (line == errorLine)
                    {
                        return lineNumber;
                    }
                }

                return null;
            }
        }
    }
}
