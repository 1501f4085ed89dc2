/*
 * Translates a database project's schema provider type name into the SqlDSP value that the parsing
 * and script-writing methods take.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;
using RenbeDor.Scripts;

namespace RenbeDor.TransactSql
{    
    public static class SqlDSPProvider
    {
        public static SqlDSP GetSqlDSPFromSchemaProviderName(string schemaProvider)
        {
            // Matching is exact and case-sensitive on the full type name, so a name that differs
            // only in case or namespace falls to the default branch.
            switch (schemaProvider)
            {
                case "Microsoft.Data.Tools.Schema.Sql.SqlAzureV12DatabaseSchemaProvider":
                    return SqlDSP.SqlAzureV12;
                case "Microsoft.Data.Tools.Schema.Sql.SqlAzureDatabaseSchemaProvider":
                    return SqlDSP.SqlAzure;
                case "Microsoft.Data.Tools.Schema.Sql.Sql130DatabaseSchemaProvider":
                    return SqlDSP.Sql130;
                case "Microsoft.Data.Tools.Schema.Sql.Sql120DatabaseSchemaProvider":
                    return SqlDSP.Sql120;
                case "Microsoft.Data.Tools.Schema.Sql.Sql110DatabaseSchemaProvider":
                    return SqlDSP.Sql110;
                case "Microsoft.Data.Tools.Schema.Sql.Sql100DatabaseSchemaProvider":
                    return SqlDSP.Sql100;
                case "Microsoft.Data.Tools.Schema.Sql.Sql90DatabaseSchemaProvider":
                    return SqlDSP.Sql90;

                default:
                    // Any unlisted name, including null, throws instead of falling back to some
                    // version.
                    throw new Exception("Unknown Schema Provider name: " + schemaProvider);
            }
        }
    }

}
