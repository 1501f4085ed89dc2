/*
 * An enumerable set of differences that also keeps both compared databases.
 */
using System.Collections.Generic;

namespace RenbeDor.Comparison
{
	public interface IDatabaseDifferences : IEnumerable<IDatabaseDifference>
	{
		IDatabase Database1 { get; }
		IDatabase Database2 { get; }
	}
}
