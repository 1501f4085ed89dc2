/*
 * Holds one flag-enum value that never changes. It combines other suboptions into that value with
 * bitwise operations and returns a new wrapper each time.
 */
using System;

namespace RenbeDor.Comparison.SqlCompare
{
    internal class SqlCompareDataSuboptions<TEnum> : IDataComparisonSuboptions
        where TEnum : struct, IConvertible
    {
        public SqlCompareDataSuboptions(TEnum options)
        {
            Options = options;
        }

        internal TEnum Options { get; }

        public IDataComparisonSuboptions Add(IDataComparisonSuboptions options) => Add(Options,
            SqlCompareConvert.ToDataSuboptions<TEnum>(options));

        public IDataComparisonSuboptions Remove(IDataComparisonSuboptions options) => Remove(Options,
            SqlCompareConvert.ToDataSuboptions<TEnum>(options));

        /// <summary>
        /// Boxing to object lets the generic enum be unboxed as int, which works only for
        /// int-backed enums; others throw InvalidCastException. Example: 0b0101 | 0b0010 gives
        /// 0b0111.
        /// </summary>
        private static IDataComparisonSuboptions Add(TEnum collection, TEnum item)
        {
            return SqlCompareConvert.FromDataSuboptions((TEnum) (object) ((int) (object) collection | (int) (object) item));
        }

        /// <summary>
        /// Example: 0b0111 &amp; ~0b0010 gives 0b0101. Removing a flag that is not set leaves the
        /// value unchanged.
        /// </summary>
        private static IDataComparisonSuboptions Remove(TEnum collection, TEnum item)
        {
            // Unset an item from a bitfield is ~ + &
            return SqlCompareConvert.FromDataSuboptions((TEnum) (object) ((int) (object) collection & ~(int) (object) item));
        }
    }
}
