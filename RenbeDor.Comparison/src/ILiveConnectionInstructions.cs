/*
 * Built by the factory from a connection string; it exposes the database name.
 */
namespace RenbeDor.Comparison
{
    public interface ILiveConnectionInstructions
    {
        string DatabaseName { get; }
    }
}
