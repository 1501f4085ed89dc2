/*
 * Presents engine Regions as IRegions. Count, index access and enumeration all go through LINQ,
 * and each region is wrapped through FromRegion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareRegions : IRegions
	{
		public SqlCompareRegions(Regions regions) => Regions = regions;

		private Regions Regions { get; }

		public override string ToString() => Regions.ToString();

		/// <summary>
		/// Uses LINQ Count, so the engine collection may be walked to get the number.
		/// </summary>
		public int Count => Regions.Count();

		/// <summary>
		/// ElementAt throws ArgumentOutOfRangeException past the last region.
		/// </summary>
		public IRegion this[int index] => SqlCompareConvert.FromRegion(Regions.ElementAt(index));

		public IEnumerator<IRegion> GetEnumerator() => Regions.Select(SqlCompareConvert.FromRegion).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
