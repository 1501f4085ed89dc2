using System.Data;
using System.Data.SqlClient;
using RenbeDor.Properties;

namespace RenbeDor.PendingChanges
{
    /// <summary>
    /// Helper class to get table size
    /// </summary>
    public static class TableSizeProvider
    {
        /// <summary>
        /// Gets the size (in rows) of the table from the provided connections string.
        /// </summary>
        /// <param name="connectionString">The connection string to the database</param>
        /// <param name="ownerName">The owner of the table</param>
        /// <param name="tableName">The name of the table</param>
        /// <returns>The size of the table</returns>
        public static long GetTableSize(string connectionString, string ownerName, string tableName)
        {
            // A new connection is opened for each call, and disposing it closes it.
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (var cmd = new SqlCommand(Resources.SqlGetTableSize, conn))
                {
                    // The command timeout is 10 seconds.
                    cmd.CommandTimeout = 10;
                    cmd.CommandType = CommandType.Text;
                    // Owner and table go in as parameters and are not built into the SQL text.
                    cmd.Parameters.Add("@schemaName", SqlDbType.NVarChar).Value = ownerName;
                    cmd.Parameters.Add("@tableName", SqlDbType.NVarChar).Value = tableName;
                    // The query result must be a bigint. An int, null or DBNull makes the unboxing
                    // cast throw.
                    return (long)cmd.ExecuteScalar();
                }
            }
        }
    }
}
