namespace RenbeDor.Comparison
{
    /// <summary>
    /// Comparison options are passed to the actual Sql Comparison task as flags to modify the
    /// behaviour of the comparison.
    /// </summary>
    public interface IComparisonOptions
    {
        /// <returns>True if <paramref name="options"/> is fulfilled by this options instance; false otherwise.</returns>
        bool Contains(IComparisonOptions options);

        /// <returns>A new options instance containing the flags in both this one and in <paramref name="options"/>.</returns>
        IComparisonOptions Plus(IComparisonOptions options);

        /// <returns>A new options instance containing the flags in this options instance which are not in <paramref name="options"/>.</returns>
        IComparisonOptions Except(IComparisonOptions options);
    }
}
