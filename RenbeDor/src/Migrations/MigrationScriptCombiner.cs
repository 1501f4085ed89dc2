/*
 * Concatenates script files, in the order given, into one T-SQL text for a deployment script. Each
 * file gets the same frame: a reset statement from resources, an optional USE statement, a PRINT
 * line naming the script and a padded BEGIN comment. Then come GO, the file's content, a GO if the
 * content lacks a final one, and a padded END comment. The result is returned as a StringBuilder
 * for the caller to extend.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.TransactSql;
using Resources = RenbeDor.Properties.Resources;

namespace RenbeDor.Migrations
{
    public static class MigrationScriptCombiner
    {
        public static StringBuilder CombineRawScripts(IEnumerable<FileInfo> scriptFiles, DirectoryInfo projectBaseDir, string scriptPreamble, TaskLoggingHelper logger, int totalCommentWidth, SqlDSP sqlDsp, bool includeUseStatements = false, bool logDeploymentScriptsWithHighPriority = false)
        {
            var combinedRawScripts = new StringBuilder();

            foreach (var file in scriptFiles)
            {
                using (var sr = new StreamReader(file.FullName))
                {
                    var subPath = file.GetSubPath(projectBaseDir);

                    var messageImportance = logDeploymentScriptsWithHighPriority ?
                        MessageImportance.High :
                        MessageImportance.Normal;
                    // The logger may be null, in which case progress messages are skipped.
                    logger?.LogMessageFromText(string.Concat("Adding ", scriptPreamble, " '", subPath, "'..."), messageImportance);

                    // Single quotes in the path are doubled so the PRINT literal stays valid;
                    // "a'b.sql" becomes "a''b.sql".
                    var scriptFileNamePrintLine = "PRINT '----- executing " + scriptPreamble.ToLower() + " \"" + subPath.Replace("'", "''") + "\" -----';";

                    combinedRawScripts.AppendLine(Resources.SqlExecutionEnvironmentReset);
                    combinedRawScripts.AppendLine();
                    if (includeUseStatements)
                    {
                        combinedRawScripts.AppendLine(Resources.SqlExecutionUseStatement);
                        combinedRawScripts.AppendLine();
                    }
                    combinedRawScripts.AppendLine(scriptFileNamePrintLine);
                    combinedRawScripts.AppendLine();
                    combinedRawScripts.AppendLine(TSqlStringHelpers.PadSqlComment(" BEGIN " + scriptPreamble.ToUpper() + ": \"" + subPath + "\" ", totalCommentWidth, '-'));
                    // This GO closes the preamble batch, so the script's own content starts a new
                    // batch.
                    combinedRawScripts.AppendLine("GO");

                    var scriptContent = sr.ReadToEnd();
                    combinedRawScripts.AppendLine(scriptContent);

                    // Trailing whitespace is ignored, but the match is case-sensitive, so a script
                    // ending in lowercase "go" still gets an extra GO.
                    if (!scriptContent.TrimEnd().EndsWith("GO"))
                    {
                        combinedRawScripts.AppendLine("GO");
                    }

                    combinedRawScripts.AppendLine(TSqlStringHelpers.PadSqlComment(" END " + scriptPreamble.ToUpper() + ": \"" + subPath + "\" ", totalCommentWidth, '-'));
                    combinedRawScripts.AppendLine();
                }
            }

            return combinedRawScripts;
        }
    }
}
