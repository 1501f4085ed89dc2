/*
 * Wraps one migration's SQL in banner comments and GO separators so it can be spliced into a
 * combined deployment script. The banner text depends on whether the migration is deploy-once,
 * deploy-changes or ad hoc.
 */
using System.Text;
using RenbeDor.TransactSql;

namespace RenbeDor.Scripts
{
    public static class MigrationScriptBuilder
    {
        public static string BuildMigrationScript(Migration migr)
        {
            string sql = migr.GetSqlString(false);
            StringBuilder scriptWriter = new StringBuilder();

            scriptWriter.AppendLine();
            scriptWriter.AppendLine();
            string beginCommentLine = string.Empty;
            string endCommentLine = string.Empty;
            // Any other migration type leaves both banner lines empty, so only blank lines
            // surround the SQL.
            if (migr.MigrationType == Entities.MigrationType.DeployOnce)
            {
                beginCommentLine = TSqlStringHelpers.PadSqlComment(" BEGIN INCREMENTAL MIGRATION: \"" + migr.SubPath + "\" ");
                endCommentLine = TSqlStringHelpers.PadSqlComment(" END INCREMENTAL MIGRATION: \"" + migr.SubPath + "\" ");
            }
            else if (migr.MigrationType == Entities.MigrationType.DeployChanges)
            {
                beginCommentLine = TSqlStringHelpers.PadSqlComment(" BEGIN PROGRAMMABLE OBJECT MIGRATION: \"" + migr.SubPath + "\" ");
                endCommentLine = TSqlStringHelpers.PadSqlComment(" END PROGRAMMABLE OBJECT MIGRATION: \"" + migr.SubPath + "\" ");
            }
            else if (migr.MigrationType == Entities.MigrationType.AdHoc)
            {
                beginCommentLine = TSqlStringHelpers.PadSqlComment(" BEGIN DRIFT CORRECTION (GENERATED) SCRIPT ");
                endCommentLine = TSqlStringHelpers.PadSqlComment(" END DRIFT CORRECTION (GENERATED) SCRIPT ");
            }
            scriptWriter.AppendLine(beginCommentLine);
            // This GO makes the migration body begin a new batch, separate from whatever came
            // before it.
            scriptWriter.AppendLine("GO");
            scriptWriter.AppendLine(sql);
            // A closing GO is added only when the body doesn't already end with one after trailing
            // whitespace is trimmed. A script ending in "GO" plus a line break therefore gets no
            // second separator.
            if (!sql.TrimEnd().EndsWith("GO"))
            {
                scriptWriter.AppendLine("GO");
            } 
            scriptWriter.AppendLine(endCommentLine);
            return scriptWriter.ToString();
        }
    }
}
