/*
 * The data comparison result for one table, tied to the mapping it came from.
 */
namespace RenbeDor.Comparison
{
    public interface IDatabaseDataDifference
    {
        string Name { get; }
        bool NeedsSynchronization { get; set; }
        IDatabaseDataDifferencesSummary DifferencesSummary { get; }
        ITableMapping TableMapping { get; }
    }
}
