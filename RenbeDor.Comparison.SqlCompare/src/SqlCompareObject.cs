/*
 * Adds the engine's HasOwner check to the T-SQL object wrapper, with the same engine object stored
 * here and in the base class.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareObject : SqlCompareTSqlObject, IDatabaseObject
	{
		public SqlCompareObject(ZalriLio.SQLCompare.Engine.IDatabaseObject @object) : base(@object) =>
			Object = @object;

		private ZalriLio.SQLCompare.Engine.IDatabaseObject Object { get; }

		public bool HasOwner() => Object.HasOwner();
	}
}
