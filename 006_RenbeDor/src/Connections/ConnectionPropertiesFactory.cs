using System;

using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;

namespace RenbeDor.Connections
{
    public static class ConnectionPropertiesFactory
    {
        /// <summary>
        /// Builds comparison connection properties from a project connection. A non-empty
        /// databaseName replaces conn.DatabaseName; null or "" keeps the connection's own name.
        /// </summary>
        public static IConnectionProperties CreateConnectionProperties(IConnProperties conn, string databaseName = null)
        {
            var databaseNameOverridden = !string.IsNullOrEmpty(databaseName) ? databaseName : conn.DatabaseName;
            // A user name and password are passed only when integrated security is off; otherwise
            // the overload without credentials is used.
            if(!conn.IntegratedSecurity)
            {
                return ComparisonFactory.CreateConnectionProperties(conn.DatabaseServer, databaseNameOverridden, conn.UserName, conn.Password);
            }
            return ComparisonFactory.CreateConnectionProperties(conn.DatabaseServer, databaseNameOverridden);
        }
    }
    public class SqlConnectionException : Exception
    {
        public SqlConnectionException(IConnProperties connPropertiesTarget, Exception exception)
            : base(_createExceptionMessage(connPropertiesTarget), exception) { }
        /// <summary>
        /// The message always names the database type and display server. The cause becomes the
        /// inner exception, and a plain message is wrapped in a new Exception.
        /// </summary>
        public SqlConnectionException(IConnProperties connPropertiesTarget, string exceptionMessage)
            : base(_createExceptionMessage(connPropertiesTarget), new System.Exception(exceptionMessage)) { }
        private static string _createExceptionMessage(IConnProperties connPropertiesTarget)
        {
            return string.Format("Could not connect to {0} database server '{1}'", connPropertiesTarget.DatabaseType, connPropertiesTarget.DatabaseServerDisplay);
        }
    }
}
