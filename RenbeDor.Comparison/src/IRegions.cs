using System.Collections.Generic;

namespace RenbeDor.Comparison
{
    /// <summary>
    /// A sequence of regions; ToString joins their text with nothing between them.
    /// </summary>
    public interface IRegions : IEnumerable<IRegion>
    {
        /// <returns>The regions aggregated with no spaces between.</returns>
        string ToString();

        int Count { get; }

        /// <exception cref="System.ArgumentOutOfRangeException">Past the last region.</exception>
        IRegion this[int index] { get; }
    }
}
