using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using RenbeDor.Entities;
using RenbeDor.Filesystem;
using RenbeDor.Properties;
using log4net;

namespace RenbeDor.Connections
{
    /// <summary>
    /// A SQL Server connection given by a connection string and a database name. Every query runs
    /// on a new SqlConnection; a server that does not answer throws SqlException to the caller.
    /// </summary>
    public class ConnProperties : IConnProperties
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnProperties));

        private const string SqlServerSubpath = "Microsoft SQL Server";
        private static readonly string[] SqlServerVersionDirs = { "160", "150", "140", "130", "120", "110", "100", "90" };
        private static readonly string[] OdbcVersionDirs = { "180", "170", "130", "110" };

        private readonly SqlConnectionStringBuilder _builder;
        private readonly Lazy<string> _internalServerName;
        private readonly Lazy<SqlDSP> _serverVersion;

        public ConnProperties(string connectionString, string databaseName, DatabaseType type = DatabaseType.Target)
        {
            _builder = new SqlConnectionStringBuilder(connectionString);
            // The given database name wins over any Initial Catalog in the connection string.
            if (!string.IsNullOrEmpty(databaseName))
            {
                _builder.InitialCatalog = databaseName;
            }
            DatabaseName = _builder.InitialCatalog;
            DatabaseType = type;

            var noInitCatalog = new SqlConnectionStringBuilder(_builder.ConnectionString);
            noInitCatalog.Remove("Initial Catalog");
            ConnectionStringNoInitCatalog = noInitCatalog.ConnectionString;

            _internalServerName = new Lazy<string>(() => (string)_executeScalar("SELECT CAST(@@SERVERNAME AS NVARCHAR(128));", ConnectionStringNoInitCatalog));
            _serverVersion = new Lazy<SqlDSP>(_readServerVersion);
        }

        public string DatabaseServer => _builder.DataSource;

        public bool IsSqlLocalDb => DatabaseServer.StartsWith("(localdb)", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// True for LocalDB and for a data source naming this machine, e.g. ".", "(local)",
        /// "localhost\SQL2019" or "tcp:MYPC,1433".
        /// </summary>
        public bool IsALocalInstance
        {
            get
            {
                if (IsSqlLocalDb)
                {
                    return true;
                }
                var host = DatabaseServer.Split('\\', ',')[0].Trim();
                var protocolEnd = host.IndexOf(':');
                if (protocolEnd >= 0)
                {
                    host = host.Substring(protocolEnd + 1);
                }
                return new[] { ".", "(local)", "localhost", "127.0.0.1", Environment.MachineName }
                    .Contains(host, StringComparer.OrdinalIgnoreCase);
            }
        }

        public string DatabaseServerDisplay => DatabaseServer;

        public string DatabaseName { get; }

        public DatabaseType DatabaseType { get; }

        public string ConnectionString => _builder.ConnectionString;

        public string ConnectionStringNoInitCatalog { get; }

        public bool IntegratedSecurity => _builder.IntegratedSecurity;

        /// <summary>
        /// The name the server reports for itself (@@SERVERNAME), read once.
        /// </summary>
        public string InternalServerName => _internalServerName.Value;

        public SqlDSP ServerVersion => _serverVersion.Value;

        public bool WindowsAuthentication => _builder.IntegratedSecurity;

        public string UserName => _builder.UserID;

        public string Password => _builder.Password;

        public string DefaultBackupPath => _readServerPath(
            "DECLARE @path AS NVARCHAR (4000);\r\n" +
            "SET @path = CAST(SERVERPROPERTY('InstanceDefaultBackupPath') AS NVARCHAR (4000));\r\n" +
            "IF @path IS NULL EXECUTE master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\\Microsoft\\MSSQLServer\\MSSQLServer', N'BackupDirectory', @path OUTPUT;\r\n" +
            "SELECT @path;");

        public string DefaultDataPath => _readServerPath(InstancePathQuery, new SqlParameter("@property", "InstanceDefaultDataPath"), new SqlParameter("@fileId", 1));

        public string DefaultLogPath => _readServerPath(InstancePathQuery, new SqlParameter("@property", "InstanceDefaultLogPath"), new SqlParameter("@fileId", 2));

        public bool? DatabaseExistedAtConnTest { get; private set; }

        public bool DoesDatabaseExist()
        {
            return _executeScalarReturnInt32("database exists", "SELECT COUNT(*) FROM sys.databases WHERE [name] = @name;",
                ConnectionStringNoInitCatalog, new SqlParameter("@name", DatabaseName)) > 0;
        }

        /// <summary>
        /// A null or DBNull result gives 0.
        /// </summary>
        public int ExecuteScalarReturnInt32(string queryType, string sql, string connectionString = null)
        {
            return _executeScalarReturnInt32(queryType, sql, connectionString);
        }

        private int _executeScalarReturnInt32(string queryType, string sql, string connectionString, params SqlParameter[] parameters)
        {
            Log.Debug(string.Format("Querying {0} on {1} ({2})", queryType, DatabaseServerDisplay, DatabaseType));
            var result = _executeScalar(sql, connectionString ?? ConnectionString, parameters);
            return result == null || result is DBNull ? 0 : Convert.ToInt32(result);
        }

        /// <summary>
        /// False when the database itself does not exist yet.
        /// </summary>
        public bool DoesMigrationTableExist(string schemaName, string tableName, bool isView = false)
        {
            if (!DoesDatabaseExist())
            {
                return false;
            }
            return _executeScalarReturnInt32("migration log exists", "SELECT CASE WHEN OBJECT_ID(@table, @type) IS NULL THEN 0 ELSE 1 END;", null,
                new SqlParameter("@table", _twoPartName(schemaName, tableName)), new SqlParameter("@type", isView ? "V" : "U")) == 1;
        }

        /// <summary>
        /// The log needs its DDL again when the current view is missing or a column that the log
        /// inserts write (version, package_version, release_version) is absent.
        /// </summary>
        public bool DoesMigrationTableRequireUpgrade(string schemaName, string tableName, string viewName, SqlDSP sqlDsp)
        {
            return _executeScalarReturnInt32("migration log upgrade",
                "SELECT CASE WHEN OBJECT_ID(@view, N'V') IS NULL OR COL_LENGTH(@table, N'version') IS NULL " +
                "OR COL_LENGTH(@table, N'package_version') IS NULL OR COL_LENGTH(@table, N'release_version') IS NULL THEN 1 ELSE 0 END;", null,
                new SqlParameter("@view", _twoPartName(schemaName, viewName)), new SqlParameter("@table", _twoPartName(schemaName, tableName))) == 1;
        }

        public DateTime? GetLastDeployedMigrationDate(string schemaName, string tableName)
        {
            if (!DoesMigrationTableExist(schemaName, tableName))
            {
                return null;
            }
            return _toDateTime(_executeScalar("SELECT MAX([complete_dt]) FROM " + _twoPartName(schemaName, tableName) + ";", ConnectionString));
        }

        /// <summary>
        /// Stale when a user object was changed after the given change date; no date counts as
        /// stale.
        /// </summary>
        public bool IsChangesetStale(DateTime? latestChangeDate, string migrationLogSchemaName, string migrationLogTableName, string migrationLogViewName)
        {
            if (!latestChangeDate.HasValue)
            {
                return true;
            }
            var lastModified = GetLastObjectModifiedDate(migrationLogSchemaName, migrationLogTableName, migrationLogViewName);
            return lastModified.HasValue && lastModified.Value > latestChangeDate.Value;
        }

        /// <summary>
        /// The latest modify_date of the user objects, leaving out the migration log table, its
        /// view and the objects that belong to them.
        /// </summary>
        public DateTime? GetLastObjectModifiedDate(string migrationLogSchemaName, string migrationLogTableName, string migrationLogViewName)
        {
            return _toDateTime(_executeScalar(
                "SELECT MAX(o.[modify_date]) FROM sys.objects AS o WHERE o.[is_ms_shipped] = 0 " +
                "AND o.[object_id] NOT IN (ISNULL(OBJECT_ID(@logTable), -1), ISNULL(OBJECT_ID(@logView), -1)) " +
                "AND o.[parent_object_id] NOT IN (ISNULL(OBJECT_ID(@logTable), -1), ISNULL(OBJECT_ID(@logView), -1));",
                ConnectionString,
                new SqlParameter("@logTable", _twoPartName(migrationLogSchemaName, migrationLogTableName)),
                new SqlParameter("@logView", _twoPartName(migrationLogSchemaName, migrationLogViewName))));
        }

        public bool HasAtLeastOneUserObject(string migrationLogTableName)
        {
            return ExecuteScalarReturnInt32("user objects",
                "SELECT CASE WHEN " + string.Format(Resources.SqlHasAnyNewUserObjects, _escapeLiteral(migrationLogTableName)) + " THEN 1 ELSE 0 END;") == 1;
        }

        public bool IsMigrationLogEmpty(string migrationLogSchemaName, string migrationLogTableName)
        {
            return ExecuteScalarReturnInt32("migration log empty",
                "SELECT CASE WHEN EXISTS (SELECT 1 FROM " + _twoPartName(migrationLogSchemaName, migrationLogTableName) + ") THEN 0 ELSE 1 END;") == 1;
        }

        /// <summary>
        /// Runs SQLCMD text (":setvar", "$(DatabaseName)", GO) through SqlCmdExecutor, from a
        /// temporary file that is deleted afterwards. A failure throws DeploymentException.
        /// </summary>
        public void ExecuteSqlCmdScript(string sqlToExecute)
        {
            var scriptFile = new FileInfo(Path.Combine(Path.GetTempPath(), "RenbeDor_" + Guid.NewGuid().ToString("N") + ".sql"));
            try
            {
                File.WriteAllText(scriptFile.FullName, sqlToExecute, Encoding.UTF8);
                SqlCmdExecutor.ExecuteSqlCmdScript(this, scriptFile, string.Empty, null, null, CancellationToken.None);
            }
            finally
            {
                scriptFile.Refresh();
                if (scriptFile.Exists)
                {
                    scriptFile.Delete();
                }
            }
        }

        /// <summary>
        /// Opens SQL Server Management Studio on this server and database.
        /// </summary>
        public void OpenSsms()
        {
            var arguments = string.Format("-S \"{0}\" -d \"{1}\" ", FileStringHelpers.EscapeCmdLineArg(DatabaseServer), FileStringHelpers.EscapeCmdLineArg(DatabaseName));
            arguments += WindowsAuthentication ? "-E" : string.Format("-U \"{0}\"", FileStringHelpers.EscapeCmdLineArg(UserName));
            Process.Start(new ProcessStartInfo("ssms.exe", arguments) { UseShellExecute = true });
        }

        /// <summary>
        /// Connects to the server and records whether the database exists. A failure is thrown as
        /// SqlConnectionException, naming the role and server of this connection.
        /// </summary>
        public void InitialTryConnectToDatabase()
        {
            try
            {
                DatabaseExistedAtConnTest = DoesDatabaseExist();
            }
            catch (SqlException e)
            {
                throw new SqlConnectionException(this, e);
            }
        }

        public bool IsAzure()
        {
            return ServerVersion == SqlDSP.SqlAzure || ServerVersion == SqlDSP.SqlAzureV12;
        }

        public bool Equals(IConnProperties other)
        {
            return other != null
                && string.Equals(DatabaseServer, other.DatabaseServer, StringComparison.OrdinalIgnoreCase)
                && string.Equals(DatabaseName, other.DatabaseName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IConnProperties);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(DatabaseServer ?? string.Empty) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(DatabaseName ?? string.Empty);
        }

        /// <summary>
        /// The newest ODBC driver tools folder holding the tool, e.g.
        /// "...\Microsoft SQL Server\Client SDK\ODBC\170\Tools\Binn\SqlCmd.exe"; null when none has it.
        /// </summary>
        public static FileInfo GetODBCToolsVersionDir(string relativeToolPath)
        {
            return _findTool(OdbcVersionDirs.Select(v => Path.Combine(SqlServerSubpath, "Client SDK", "ODBC", v, "Tools", "Binn", relativeToolPath)), true);
        }

        /// <summary>
        /// The newest SQL Server version folder holding the tool, e.g.
        /// "...\Microsoft SQL Server\150\Tools\Binn\SqlCmd.exe"; null when none has it. The 32-bit
        /// Program Files folder is searched too when includeProgramFilesX86 is set.
        /// </summary>
        public static FileInfo GetSqlDSPDir(string relativeToolPath, bool includeProgramFilesX86)
        {
            return _findTool(SqlServerVersionDirs.Select(v => Path.Combine(SqlServerSubpath, v, relativeToolPath)), includeProgramFilesX86);
        }

        private static FileInfo _findTool(System.Collections.Generic.IEnumerable<string> relativePaths, bool includeProgramFilesX86)
        {
            var roots = new[] { Environment.GetEnvironmentVariable("ProgramW6432"), Environment.GetEnvironmentVariable("ProgramFiles"), includeProgramFilesX86 ? ProgramFilesDirectoryProvider.GetProgramFilesx86() : null }
                .Where(root => !string.IsNullOrEmpty(root)).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            return relativePaths.SelectMany(path => roots.Select(root => new FileInfo(Path.Combine(root, path)))).FirstOrDefault(file => file.Exists);
        }

        private SqlDSP _readServerVersion()
        {
            // EngineEdition 5 is Azure SQL Database and 6 Azure Synapse; otherwise the major
            // product version decides.
            var engineEdition = ExecuteScalarReturnInt32("engine edition", "SELECT CAST(SERVERPROPERTY('EngineEdition') AS INT);", ConnectionStringNoInitCatalog);
            if (engineEdition == 5 || engineEdition == 6)
            {
                return SqlDSP.SqlAzureV12;
            }
            var productVersion = (string)_executeScalar("SELECT CAST(SERVERPROPERTY('ProductVersion') AS NVARCHAR(128));", ConnectionStringNoInitCatalog);
            switch (int.Parse(productVersion.Split('.')[0]))
            {
                case 9: return SqlDSP.Sql90;
                case 10: return SqlDSP.Sql100;
                case 11: return SqlDSP.Sql110;
                case 12: return SqlDSP.Sql120;
                default: return SqlDSP.Sql130;
            }
        }

        /// <summary>
        /// The server property @property (SQL Server 2012 and later), else the folder of master's
        /// file @fileId (1 data, 2 log). Either ends with a backslash.
        /// </summary>
        private const string InstancePathQuery = "SELECT ISNULL(CAST(SERVERPROPERTY(@property) AS NVARCHAR (260)), " +
            "(SELECT LEFT([physical_name], LEN([physical_name]) - CHARINDEX(N'\\', REVERSE([physical_name])) + 1) FROM sys.master_files WHERE [database_id] = 1 AND [file_id] = @fileId));";

        private string _readServerPath(string sql, params SqlParameter[] parameters)
        {
            var result = _executeScalar(sql, ConnectionStringNoInitCatalog, parameters);
            return result == null || result is DBNull ? string.Empty : (string)result;
        }

        private object _executeScalar(string sql, string connectionString, params SqlParameter[] parameters)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection) { CommandType = CommandType.Text })
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private static DateTime? _toDateTime(object value)
        {
            return value == null || value is DBNull ? (DateTime?)null : (DateTime)value;
        }

        private static string _twoPartName(string schemaName, string objectName)
        {
            return "[" + schemaName.Replace("]", "]]") + "].[" + objectName.Replace("]", "]]") + "]";
        }

        private static string _escapeLiteral(string value)
        {
            return value.Replace("'", "''");
        }
    }
}
