/*
 * Option sets that compose: Add and Remove each return suboptions, so calls chain.
 */
namespace RenbeDor.Comparison
{
    public interface IDataComparisonSuboptions
    {
        IDataComparisonSuboptions Add(IDataComparisonSuboptions options);

        IDataComparisonSuboptions Remove(IDataComparisonSuboptions options);
    }
}
