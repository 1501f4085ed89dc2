/*
 * Categories of row-level data difference, which DifferenceCount takes to choose what it counts.
 */
using System;
namespace RenbeDor.Comparison
{
	public enum DatabaseDataDifferenceType
	{
		In1 = 0,
		Different = 1,
		In2 = 2,
		Same = 3,
		TotalDifferent = 254,
		All = 255
	}
}
