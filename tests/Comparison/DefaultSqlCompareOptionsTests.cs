using RenbeDor.Comparison;
using RenbeDor.Comparison.Facade;
using Xunit;

namespace RenbeDor.Tests.Comparison
{
    public class DefaultSqlCompareOptionsTests
    {
        public static TheoryData<IComparisonOptions, bool> Defaults => new TheoryData<IComparisonOptions, bool>
        {
            // The tool's own choices win over the product defaults.
            { ComparisonOptions.IncludeDependencies, false },
            // Anything else follows the product defaults.
            { ComparisonOptions.IgnoreWhiteSpace, true },
        };

        [Theory]
        [MemberData(nameof(Defaults))]
        public void DefaultForGivesTheToolDefault(IComparisonOptions option, bool expected)
        {
            Assert.Equal(expected, DefaultSqlCompareOptions.DefaultFor(option));
        }
    }
}
