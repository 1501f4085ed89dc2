/*
 * Maps a SqlDSP value to the major SQL Server version number as text;
 * DatabaseProjectMetadataGenerator writes it into the metadata file as DatabaseVersion.
 */
using RenbeDor.Entities;

namespace RenbeDor
{
    public static class DatabaseVersionProvider
    {
        public static string GetVersionFromSqlDSP(SqlDSP sqlDSP)
        {
            var _DatabaseVersion = string.Empty;
            switch (sqlDSP)
            {
                case SqlDSP.Sql90:
                    _DatabaseVersion = "9";
                    break;

                case SqlDSP.Sql100:
                    _DatabaseVersion = "10";
                    break;

                // Both Azure targets report version "11", the same as Sql110.
                case SqlDSP.Sql110:
                case SqlDSP.SqlAzureV12:
                case SqlDSP.SqlAzure:
                    _DatabaseVersion = "11";
                    break;

                case SqlDSP.Sql120:

                    _DatabaseVersion = "12";
                    break;

                case SqlDSP.Sql130:
                    _DatabaseVersion = "13";
                    break;

                // Any value without its own case lands here, and callers receive the text
                // "Unknown" rather than an exception.
                default:
                    _DatabaseVersion = "Unknown";
                    break;
            }

            return _DatabaseVersion;
        }
    }
}
