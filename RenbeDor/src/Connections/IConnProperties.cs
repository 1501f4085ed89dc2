/*
 * Describes one database connection to the rest of the program. It exposes the server, database,
 * credentials and default paths as read-only properties, plus operations that query the
 * connection, run scripts and inspect migration log tables. It extends IEquatable of itself, so
 * implementers must define when two connections are equal.
 */
using System;

using RenbeDor.Entities;

namespace RenbeDor.Connections
{
    public interface IConnProperties : IEquatable<IConnProperties>
    {
        string DatabaseServer { get; }
        bool IsSqlLocalDb { get; }
        bool IsALocalInstance { get; }
        string DatabaseServerDisplay { get; }
        string DatabaseName { get; }
        /// <summary>
        /// Tells whether this is the Target or the Shadow connection. SqlConnectionException puts
        /// it in its message next to DatabaseServerDisplay.
        /// </summary>
        DatabaseType DatabaseType { get; }
        string ConnectionString { get; }
        string ConnectionStringNoInitCatalog { get; }
        bool IntegratedSecurity { get; }
        string InternalServerName { get; }
        /// <summary>
        /// Typed as SqlDSP, the same enum DoesMigrationTableRequireUpgrade takes as an argument.
        /// </summary>
        SqlDSP ServerVersion { get; }
        bool WindowsAuthentication { get; }
        string UserName { get; }
        string Password { get; }
        string DefaultBackupPath { get; }
        string DefaultDataPath { get; }
        string DefaultLogPath { get; }
        /// <summary>
        /// Nullable, so callers must handle null as well as true and false.
        /// </summary>
        bool? DatabaseExistedAtConnTest { get; }

        bool DoesDatabaseExist();
        int ExecuteScalarReturnInt32(string queryType, string sql, string connectionString = null);
        bool DoesMigrationTableExist(string schemaName, string tableName, bool isView = false);
        bool DoesMigrationTableRequireUpgrade(string schemaName, string tableName, string viewName, SqlDSP sqlDsp);
        DateTime? GetLastDeployedMigrationDate(string schemaName, string tableName);
        bool IsChangesetStale(DateTime? latestChangeDate, string migrationLogSchemaName, string migrationLogTableName, string migrationLogViewName);
        DateTime? GetLastObjectModifiedDate(string migrationLogSchemaName, string migrationLogTableName, string migrationLogViewName);
        bool HasAtLeastOneUserObject(string migrationLogTableName);
        bool IsMigrationLogEmpty(string migrationLogSchemaName, string migrationLogTableName);
        void ExecuteSqlCmdScript(string sqlToExecute);
        void OpenSsms();
        void InitialTryConnectToDatabase();
        bool IsAzure();
    }
}
