/*
 * Counts row differences, either for one DatabaseDataDifferenceType or with no filter.
 */
namespace RenbeDor.Comparison
{
    public interface IDatabaseDataDifferencesSummary
    {
        int DifferenceCount(DatabaseDataDifferenceType type);

        int DifferenceCount();
    }
}
