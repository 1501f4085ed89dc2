/*
 * Gives read-only access to a server name and a database name.
 */
namespace RenbeDor.Comparison
{
    public interface IConnectionProperties
    {
        string ServerName { get; }

        string DatabaseName { get; }

    }
}
