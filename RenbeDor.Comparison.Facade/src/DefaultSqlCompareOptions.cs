/*
 * Works out the default on or off state of each schema comparison option. A fixed table of
 * overrides is checked first, and any option not in it falls back to whether
 * ComparisonOptions.Default includes it.
 */
using System.Collections.Generic;

namespace RenbeDor.Comparison.Facade
{
    public class DefaultSqlCompareOptions
    {
        /// <summary>
        /// Entries here win over the library defaults. For example, IncludeDependencies gives false
        /// even if ComparisonOptions.Default contains it.
        /// </summary>
        private static readonly IDictionary<IComparisonOptions, bool> Overrides = new Dictionary<IComparisonOptions, bool>
        {
            { ComparisonOptions.IncludeDependencies, false },
            { ComparisonOptions.DisableAndReenableDdlTriggers, true },
            { ComparisonOptions.IgnoreCollations, true },
            { ComparisonOptions.ForceColumnOrder, true },
            { ComparisonOptions.IgnoreTSqlT, true },
            { ComparisonOptions.IgnoreNotForReplication, true },
            { ComparisonOptions.IgnoreStatistics, true },
            { ComparisonOptions.IgnoreDataCompression, true },
            { ComparisonOptions.IgnoreReplicationTriggers, true },
            { ComparisonOptions.IgnoreWithNocheck, true }
        };

        public static bool DefaultFor(IComparisonOptions option)
        {
            bool value;
            if (Overrides.TryGetValue(option, out value))
            {
                return value;
            }

            // Reached only for options missing from Overrides: the option is on when the default
            // set contains it and off otherwise.
            return ComparisonOptions.Default.Contains(option);
        }
    }
}
