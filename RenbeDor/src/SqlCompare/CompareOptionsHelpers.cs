/*
 * Adds or removes one comparison option by replacing the caller's variable, through ref, with the
 * result of Plus or Except.
 */
using RenbeDor.Comparison;

namespace RenbeDor.SqlCompare
{
    public static class CompareOptionsHelpers
    {
        public static void SetOption(ref IComparisonOptions optionsCollection, IComparisonOptions option, bool newState)
        {
            optionsCollection = newState ? optionsCollection.Plus(option) : optionsCollection.Except(option);
        }
    }
}
