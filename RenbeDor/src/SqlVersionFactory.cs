/*
 * Maps a SqlDSP target platform to the ScriptDom SqlVersion used for parsing. Sql110 and both
 * Azure platforms share the Sql110 parser version.
 */
using System;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using RenbeDor.Entities;

namespace RenbeDor
{
    public static class SqlVersionFactory
    {
        public static SqlVersion GetSqlVersion(SqlDSP sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDSP.Sql90:
                    return SqlVersion.Sql90;
                case SqlDSP.Sql100:
                    return SqlVersion.Sql100;
                case SqlDSP.Sql110:
                case SqlDSP.SqlAzure:
                case SqlDSP.SqlAzureV12:
                    return SqlVersion.Sql110;
                case SqlDSP.Sql120:
                    return SqlVersion.Sql120;
                case SqlDSP.Sql130:
                    return SqlVersion.Sql130;
                default:
                    // Any SqlDSP value not listed above fails here instead of falling back to a
                    // default version.
                    throw new Exception("Unknown DSP: " + sqlDsp);
            }


        }
    }
}
