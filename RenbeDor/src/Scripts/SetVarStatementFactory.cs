/*
 * Produces the SQLCMD :setvar header of a deployment script as a single string.
 * CreateSetVarStatements appends fixed variables first, then the data, log and backup paths, then
 * one line for each project SqlCmdVariable, which comes from GetConcatenatedSqlCmdVarString. When
 * the script is not unapplied-migrations-only, every :setvar line is commented out and a two-line
 * note is placed in front.
 */
using System;
using System.Text;
using RenbeDor.Connections;
using RenbeDor.Filesystem;

namespace RenbeDor.Scripts
{
    public static class SetVarStatementFactory
    {
        /// <summary>
        /// Each formatted entry begins with CRLF, so concatenated entries land on separate lines
        /// and the result itself starts with a line break. For example, ("DatabaseName", "Sales")
        /// becomes "\r\n:setvar DatabaseName \"Sales\"".
        /// </summary>
        private const string SQLCMD_SETVAR_STATEMENT  = "\r\n:setvar {0} \"{1}\"";
        
        public static string CreateSetVarStatements(
            string targetDatabaseName,
            IConnProperties targetConn,
            DatabaseProjectSettings settings,
            bool unappliedMigrationsOnly,
            string deployPath)
        {
            var setVarStatements = string.Format(SQLCMD_SETVAR_STATEMENT, "DatabaseName", targetDatabaseName);

            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "ReleaseVersion", String.Empty);

            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "ForceDeployWithoutBaseline", "False");

            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "DeployPath", deployPath);

            // The default file prefix is simply the target database name.
            string defaultFilePrefix = targetDatabaseName;
            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "DefaultFilePrefix", defaultFilePrefix);

            // WE SET THESE VARIABLES ONLY IF it's an unapplied migrations only script to avoid unnecessary modification of 
            // database-related variables in other deployment scenarios.
            string dataPath = String.Empty;
            string logPath = String.Empty;
            string backupPath = String.Empty;
            // Paths are read from the connection only for unapplied-only scripts on a non-Azure
            // target. In every other case the three variables are still written, with empty
            // values.
            if (unappliedMigrationsOnly && !targetConn.IsAzure())
            {
                dataPath = targetConn.DefaultDataPath;
                logPath = targetConn.DefaultLogPath;
                backupPath = targetConn.DefaultBackupPath;
            }

            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "DefaultDataPath", dataPath);
            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "DefaultLogPath", logPath);
            setVarStatements += string.Format(SQLCMD_SETVAR_STATEMENT, "DefaultBackupPath", backupPath);

            // Now add the SqlCmd variables
            string sqlCmdVarString = GetConcatenatedSqlCmdVarString(settings, SQLCMD_SETVAR_STATEMENT);
            setVarStatements += sqlCmdVarString;

            // If it is not an unappliedMigratinsOnly script, then comment out the setvar statements
            // as they are present for easier DEBUG.
            if (!unappliedMigrationsOnly)
            {
                // Because every entry starts with CRLF, this turns each ":setvar" line into
                // "--:setvar", which comments out all of them.
                setVarStatements = setVarStatements.Replace("\r\n", "\r\n--");
                // The note is placed in front without a trailing newline. The commented block
                // starts with "\r\n--", so the first setvar line still begins on a new line.
                setVarStatements = string.Format("---- This script is designed to be called by SQLCMD.EXE with variables specified on the command line.\r\n---- However you can also run it in SQL Management Studio by uncommenting this section (CTRL+K, CTRL+U).{0}", setVarStatements);

            }
            return setVarStatements;
        }

        public static string GetConcatenatedSqlCmdVarString(DatabaseProjectSettings databaseProjectSettings, string formatMask)
        {
            var concatenatedSqlCmdVarsString = new StringBuilder();

            foreach (var sqlCmdVariable in databaseProjectSettings.SqlCmdVariable)
            {
                var name = sqlCmdVariable.ItemSpec;

                var defaultValue = sqlCmdVariable.GetMetadata("DefaultValue");
                var currentValue = sqlCmdVariable.GetMetadata("Value");

                // A non-empty Value metadata wins. A null or empty Value falls back to
                // DefaultValue; for example, Value "" with DefaultValue "x" yields "x", which is
                // then escaped.
                var valueToSet = FileStringHelpers.EscapeCmdLineArg(string.IsNullOrEmpty(currentValue) ? defaultValue : currentValue);

                // formatMask takes {0} as the variable name and {1} as the value.
                // CreateSetVarStatements passes the :setvar format here.
                concatenatedSqlCmdVarsString.Append(string.Format(formatMask, name, valueToSet));
            }
            return concatenatedSqlCmdVarsString.ToString();
        }
    }
}
