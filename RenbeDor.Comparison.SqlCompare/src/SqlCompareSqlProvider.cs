/*
 * Adapts an engine SqlProvider. Options are converted in both directions, and every execution
 * block it produces is wrapped through FromExecutionBlock.
 */
using ZalriLio.SQLDataCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareSqlProvider : ISqlProvider
	{
		public SqlCompareSqlProvider(SqlProvider provider) => Provider = provider;

		private SqlProvider Provider { get; }

		public IDataComparisonOptions Options
		{
			get { return SqlCompareConvert.FromDataOptions(Provider.Options); }
			set { Provider.Options = value.ToDataOptions(); }
		}

		public IExecutionBlock Block => SqlCompareConvert.FromExecutionBlock(Provider.Block);

		/// <summary>
		/// The comparison is converted to the engine's type first, and runOnTwo is passed on
		/// unchanged.
		/// </summary>
		public IExecutionBlock GetMigrationSql(IDataComparison comparison, bool runOnTwo) =>
			SqlCompareConvert.FromExecutionBlock(Provider.GetMigrationSQL(SqlCompareConvert.ToDataComparison(comparison), runOnTwo));
	}
}
