/*
 * Wraps an engine T-SQL object, exposing its names and a converted object type. Two wrappers count
 * as equal only when they wrap the very same engine instance. The extension class unwraps such a
 * wrapper to script the object with converted options and returns the result as IRegions.
 */
using System;
using ZalriLio.Shared.ComparisonInterfaces.TSql;
using ZalriLio.SQLCompare.Engine.Deployment;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareTSqlObject : ITSqlObject
	{
		public SqlCompareTSqlObject(ZalriLio.Shared.ComparisonInterfaces.TSql.ITSqlObject tSqlObject)
		{
			SqlObject = tSqlObject;
		}

		internal ZalriLio.Shared.ComparisonInterfaces.TSql.ITSqlObject SqlObject { get; }

		public string FullyQualifiedName => SqlObject.FullyQualifiedName;
		public string QualifiedName => SqlObject.QualifiedName;
		public string Owner => SqlObject.Owner;
		public string Name => SqlObject.Name;
		public DatabaseObjectType Type => SqlObject.ObjectType.FromObjectType();

		/// <summary>
		/// Both operands are interface-typed, so == compares references: wrappers are equal only
		/// when they hold the same engine object, and any other ITSqlObject implementation is never
		/// equal.
		/// </summary>
		public bool Equals(ITSqlObject other)
		{
			var otherAsSqlCompareObject = other as SqlCompareTSqlObject;
			if (otherAsSqlCompareObject == null || otherAsSqlCompareObject.SqlObject == null)
			{
				return false;
			}
			return this.SqlObject == (otherAsSqlCompareObject.SqlObject);
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// A non-null object that is not an ITSqlObject becomes null here and so compares
			// unequal.
			return Equals(other as ITSqlObject);
		}

		/// <summary>
		/// A null wrapped object hashes to 0.
		/// </summary>
		public override int GetHashCode() => SqlObject?.GetHashCode() ?? 0;
	}

	public static class SqlCompareTSqlObjectExtensions
	{
		public static IRegions ScriptObject(this ITSqlObject databaseObject, IComparisonOptions options)
		{
			return ((databaseObject as SqlCompareTSqlObject)?.SqlObject).ScriptObject(options.ToOptions()).FromRegions();
		}
	}
}
