using System;

using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;

namespace RenbeDor.Connections
{
    public static class ConnectionPropertiesFactory
    {
        /// <summary>
        /// Builds the comparison's live connection from a project connection. A non-empty
        /// databaseName replaces the connection's own database; null or "" keeps it. The
        /// connection string carries the server and the credentials.
        /// </summary>
        public static ILiveConnectionInstructions CreateConnectionProperties(IConnProperties conn, string databaseName = null)
        {
            return Comparison.Facade.ConnectionPropertiesFactory.CreateLiveConnectionInstructions(conn.ConnectionString, databaseName);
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
