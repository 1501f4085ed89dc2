/*
 * Presents engine data-compare options as three groups of suboptions, each converted between a
 * flag enum and IDataComparisonSuboptions by SqlCompareConvert. Each getter builds a wrapper from
 * the current engine value. Add and Remove on that wrapper return new values, so a change reaches
 * the engine only when the result is assigned back through the matching setter.
 */
using ZalriLio.SQLCompare.Engine;
using System;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDataOptions : IDataComparisonOptions
    {
        public SqlCompareDataOptions(EngineDataCompareOptions dataOptions)
        {
            DataOptions = dataOptions;
        }

        internal EngineDataCompareOptions DataOptions { get; }

        public IDataComparisonSuboptions SqlOptions
        {
            get => SqlCompareConvert.FromDataSuboptions(DataOptions.SqlOptions);
            // The type argument chooses which engine enum the generic conversion produces, and it
            // must match the property being set.
            set => DataOptions.SqlOptions = SqlCompareConvert.ToDataSuboptions<SqlOptions>(value); 
        }

        public IDataComparisonSuboptions MappingOptions
        {
            get => SqlCompareConvert.FromDataSuboptions(DataOptions.MappingOptions);
            set => DataOptions.MappingOptions = SqlCompareConvert.ToDataSuboptions<MappingOptions>(value);
        }

        public IDataComparisonSuboptions ComparisonOptions
        {
            get => SqlCompareConvert.FromDataSuboptions(DataOptions.ComparisonOptions);
            set => DataOptions.ComparisonOptions = SqlCompareConvert.ToDataSuboptions<ComparisonOptions>(value);
        }
    }
}
