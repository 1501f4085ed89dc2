/*
 * Holds an engine ScriptDatabaseInformation, which can only be reached through the internal Info
 * property.
 */
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace RenbeDor.Comparison.SqlCompare
{
	internal class SqlCompareScriptDatabaseInformation : IScriptDatabaseInformation
	{
		public SqlCompareScriptDatabaseInformation(ScriptDatabaseInformation info) => Info = info;

		internal ScriptDatabaseInformation Info { get; }

	}
}
