/*
 * Wraps engine LiveConnectionInstructions and exposes only the database name through the
 * interface.
 */
using ZalriLio.SQLCompare.Engine;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareLiveConnectionInstructions : ILiveConnectionInstructions
	{
		public SqlCompareLiveConnectionInstructions(LiveConnectionInstructions liveConnectionInstructions) =>
			LiveConnectionInstructions = liveConnectionInstructions;

		/// <summary>
		/// Internal so code in this assembly can reach the engine object.
		/// </summary>
		internal LiveConnectionInstructions LiveConnectionInstructions { get; }

		public string DatabaseName => LiveConnectionInstructions.DatabaseName;
	}
}
