/*
 * Wraps an engine FolderDataSource behind IFolderDataSource, passing refreshes straight to it and
 * converting its database information for callers.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareFolderDataSource : IFolderDataSource
	{
		public SqlCompareFolderDataSource(FolderDataSource dataSource) => DataSource = dataSource;

		private FolderDataSource DataSource { get; }

		/// <summary>
		/// Converted again on every read.
		/// </summary>
		public IScriptDatabaseInformation DatabaseInformation =>
			SqlCompareConvert.FromScriptDatabaseInformation(DataSource.DatabaseInformation);

		public void RefreshFromPath() => DataSource.RefreshFromPath();
	}
}
