/*
 * Builds the SQL that creates the migration log, with an optional schema followed by the table and
 * view, and parses it into a ScriptDom script. The statement template is chosen by the tools
 * version in the project settings. The timestamp column type is chosen by the target SQL dialect.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Properties;
using RenbeDor.TransactSql;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace RenbeDor.Scripts
{
    public static class MigrationLogScriptFactory
    {
        public static TSqlScript CreateScript(DatabaseProjectSettings settings, SqlDSP sqlDsp)
        {
            var sqlScript = _getMigrationLogDeploymentSql(
                settings.RenbeDorToolsVersion,
                settings.MigrationLogSchemaName,
                settings.MigrationLogTableName,
                settings.MigrationLogViewName,
                sqlDsp);
            IList<ParseError> parseErrors;
            return TSqlScriptParser.ParseScript(sqlScript, new FileInfo("CreateMigrationLog.sql"), out parseErrors, null, sqlDsp, false);
        }

        private static string _getMigrationLogDeploymentSql(string renbeDorToolsVersion, string migrationLogSchemaName,
                                                          string migrationLogTableName, string migrationLogViewName,
                                                          SqlDSP sqlDsp)
        {
            var sb = new StringBuilder();
            // The dbo schema exists by default in SQL Server databases, so a schema-creation
            // statement is emitted only for other names.
            if (migrationLogSchemaName != "dbo")
            {
                sb.AppendLine(string.Format(Resources.SqlCreateMigrationLogSchema, migrationLogSchemaName));
            }

            // The dialects listed here get datetime2, and any dialect not listed falls back to
            // datetime.
            string timeColumnType = (sqlDsp == SqlDSP.Sql100
                || sqlDsp == SqlDSP.Sql110
                || sqlDsp == SqlDSP.Sql120
                || sqlDsp == SqlDSP.Sql130
                || sqlDsp == SqlDSP.SqlAzure
                || sqlDsp == SqlDSP.SqlAzureV12)
                                    ? "datetime2"
                                    : "datetime";

            string migrCreateLogResourceText;
            // Versions 1.0 and 1.3 are rejected with an exception. The other known versions select
            // their own template, and any unrecognized value, such as "2.0", uses the 1.3.1
            // template.
            switch (renbeDorToolsVersion)
            {
                case "1.0":
                case "1.3":                    
                    throw new Exception(string.Format(Resources.RenbeDorToolsVersionUnsupportedMessage, renbeDorToolsVersion));
                case "1.3.1":
                    migrCreateLogResourceText = Resources.CreateMigrationLog_1_3_1;
                    break;
                case "1.7":
                    migrCreateLogResourceText = Resources.CreateMigrationLog_1_7;
                    break;
                case "1.11.1":
                    migrCreateLogResourceText = Resources.CreateMigrationLog_1_11_1;
                    break;
                case "1.12":
                    migrCreateLogResourceText = Resources.CreateMigrationLog_1_12;
                    break;
                default:
                    migrCreateLogResourceText = Resources.CreateMigrationLog_1_3_1;
                    break;

            }


            // The template placeholders receive their values by position: schema name as {0},
            // table name as {1}, column type as {2} and view name as {3}.
            sb.AppendLine(string.Format(migrCreateLogResourceText,
                migrationLogSchemaName, migrationLogTableName, timeColumnType, migrationLogViewName));
            return sb.ToString();
        }
    }
}
