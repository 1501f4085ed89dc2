/*
 * Exposes a read-only comparison message with its text, type identifier and object.
 */
namespace RenbeDor.Comparison
{
    public interface IComparisonMessage
    {
        string Text { get; }

        string MessageTypeId { get; }

        ITSqlObject DatabaseObject { get; }

    }
}
