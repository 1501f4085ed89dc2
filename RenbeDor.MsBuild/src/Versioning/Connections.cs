using System.Data.SqlClient;
using RenbeDor.Connections;
using RenbeDor.Entities;
using ZalriLio.Versioning.Core.MsBuild.VersioningProject;

namespace ZalriLio.Versioning.Core.Connections
{
    /// <summary>
    /// A connection string and database name; the project makes its ConnProperties from them,
    /// as target or shadow.
    /// </summary>
    public class DatabaseConnectionInfo
    {
        public DatabaseConnectionInfo(string connectionString, string databaseName)
        {
            ConnectionString = connectionString;
            DatabaseName = databaseName;
        }

        public string ConnectionString { get; }
        public string DatabaseName { get; }

        public IConnProperties ToConnProperties(DatabaseType databaseType)
        {
            return new ConnProperties(ConnectionString, DatabaseName, databaseType);
        }
    }

    public interface IDatabaseConnectionInfoFactory
    {
        DatabaseConnectionInfo GetConnectionProperties(string connectionString, string databaseName);
    }

    internal class DatabaseConnectionInfoFactory : IDatabaseConnectionInfoFactory
    {
        public DatabaseConnectionInfo GetConnectionProperties(string connectionString, string databaseName)
        {
            return new DatabaseConnectionInfo(connectionString, databaseName);
        }
    }

    public interface IConnectionDetailsProvider
    {
        string GetShadowDatabaseName(ProjectPropertyRetriever projectPropertyRetriever);
        string GetShadowConnectionString(ProjectPropertyRetriever projectPropertyRetriever, DatabaseConnectionParameters shadow, DatabaseConnectionParameters target);
        string GetTargetConnectionString(ProjectPropertyRetriever projectPropertyRetriever, DatabaseConnectionParameters target);
    }

    /// <summary>
    /// Works out the connections from the task parameters: an explicit connection string wins,
    /// else one is built from the server and credentials (Windows authentication without a user
    /// name); no server gives an empty string.
    /// </summary>
    internal class ConnectionDetailsProvider : IConnectionDetailsProvider
    {
        private const string ShadowDatabaseSuffix = "_SHADOW";

        /// <summary>
        /// The ShadowDatabase project property, else the TargetDatabase property with the shadow
        /// suffix; null when the project sets neither.
        /// </summary>
        public string GetShadowDatabaseName(ProjectPropertyRetriever projectPropertyRetriever)
        {
            var shadowDatabase = projectPropertyRetriever.GetProperty("ShadowDatabase");
            if (!string.IsNullOrEmpty(shadowDatabase)) return shadowDatabase;

            var targetDatabase = projectPropertyRetriever.GetProperty("TargetDatabase");
            return string.IsNullOrEmpty(targetDatabase) ? null : targetDatabase + ShadowDatabaseSuffix;
        }

        /// <summary>
        /// Without a connection string or server of its own, the shadow sits on the target's
        /// server with the target's credentials.
        /// </summary>
        public string GetShadowConnectionString(ProjectPropertyRetriever projectPropertyRetriever, DatabaseConnectionParameters shadow, DatabaseConnectionParameters target)
        {
            var hasOwnServer = !string.IsNullOrEmpty(shadow.ConnectionString) || !string.IsNullOrEmpty(shadow.Server);
            return GetConnectionString(hasOwnServer ? shadow : target);
        }

        public string GetTargetConnectionString(ProjectPropertyRetriever projectPropertyRetriever, DatabaseConnectionParameters target)
        {
            return GetConnectionString(target);
        }

        private static string GetConnectionString(DatabaseConnectionParameters parameters)
        {
            if (!string.IsNullOrEmpty(parameters.ConnectionString)) return parameters.ConnectionString;
            if (string.IsNullOrEmpty(parameters.Server)) return string.Empty;

            var builder = new SqlConnectionStringBuilder { DataSource = parameters.Server, IntegratedSecurity = string.IsNullOrEmpty(parameters.UserName) };
            if (!builder.IntegratedSecurity)
            {
                builder.UserID = parameters.UserName;
                builder.Password = parameters.Password ?? string.Empty;
            }
            return builder.ConnectionString;
        }
    }
}
