using System.Collections.Generic;
using RenbeDor.Comparison;
using Constants = RenbeDor.Comparison.Facade.ComparisonOptions;

namespace RenbeDor.Features
{
    /// <summary>
    /// Default configuration for SQL Compare options, especially implementing
    /// the default values for Pro features with "Changeable" Advanced options.
    /// </summary>
    public class DefaultSqlCompareOptions
    {
        // Map from comparison options to their overridden default values. Options not listed here
        // fall back to the default option set of the comparison library.

        private static readonly IDictionary<IComparisonOptions, bool> Overrides = new Dictionary<IComparisonOptions, bool>
            {
                {Constants.IncludeDependencies, false},
                {Constants.DisableAndReenableDdlTriggers, true},
                {Constants.IgnoreCollations, true},
                {Constants.ForceColumnOrder, true},
                {Constants.IgnoreTSqlT, true},
                {Constants.IgnoreNotForReplication, true},
                {Constants.IgnoreStatistics, true},
                {Constants.IgnoreDataCompression, true},
                {Constants.IgnoreReplicationTriggers, true},
                {Constants.IgnoreWithNocheck, true}
            };

        /// <summary>
        /// An override always wins, even a false for an option in the library's default set. For
        /// example, IncludeDependencies always returns false. Options without an override are true
        /// only if Constants.Default contains them.
        /// </summary>
        public static bool DefaultFor(IComparisonOptions option)
        {
            bool overrideValue;

            if (Overrides.TryGetValue(option, out overrideValue))
                return overrideValue;

            return Constants.Default.Contains(option);
        }
    }
}
