/*
 * Wraps an engine ConnectionProperties behind IConnectionProperties, exposing the server and
 * database names by casting the wrapped object to SqlConnectionProperties.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Shared.SQL;

namespace RenbeDor.Comparison.SqlCompare
{
    class SqlCompareConnectionProperties : IConnectionProperties
    { 
        internal ConnectionProperties ConnectionProperties { get; }

        public SqlCompareConnectionProperties(ConnectionProperties connectionProperties)
        {
            ConnectionProperties = connectionProperties;
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when the wrapped properties are not
        /// SqlConnectionProperties.
        /// </summary>
        public string ServerName => ((SqlConnectionProperties)ConnectionProperties).ServerName;

        public string DatabaseName => ((SqlConnectionProperties)ConnectionProperties).DatabaseName;

    }
}
