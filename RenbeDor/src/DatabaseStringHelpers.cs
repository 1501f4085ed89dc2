/*
 * Builds a "[SERVER].[database]" display string, upper-casing only the server part.
 */
using RenbeDor.Connections;

namespace RenbeDor
{
    public static class DatabaseStringHelpers
    {        
        public static string FormatDbServerAndName(IConnProperties connection, bool trimDisplayName = true)
        {
            return FormatDbServerAndName(connection.DatabaseServerDisplay, connection.DatabaseName, trimDisplayName);
        }

        public static string FormatDbServerAndName(string fullServerName, string fullDatabaseName, bool trimDisplayName = true)
        {
            var displayName = "[" + fullServerName.ToUpper() + "].[" + fullDatabaseName + "]";
            // Results longer than 150 characters are cut to 147 characters plus "...", giving
            // exactly 150. For example, a 200-character result becomes 150. Passing false keeps
            // the full text.
            if (displayName.Length > 150 && trimDisplayName)
                displayName = displayName.Substring(0, 147) + "...";
            return displayName;
        }
    }
}
