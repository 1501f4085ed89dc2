using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace RenbeDor.Comparison.SqlCompare
{
	/// <summary>
	/// Wraps the engine's folder synchronisation actions, keyed by relative file path.
	/// </summary>
	internal class SqlCompareScriptSynchronizationActions : IScriptSynchronizationActions
	{
		public SqlCompareScriptSynchronizationActions(ScriptSynchronizationActions actions) => Actions = actions;

		private ScriptSynchronizationActions Actions { get; }

		/// <summary>
		/// Get(<see cref="string">relative path</see>) returns <see cref="IScriptSynchronizationAction"/>. 
		/// </summary>
		public IDictionary<string, IScriptSynchronizationAction> SynchronizationActions =>
			Actions.SynchronizationActions.ToDictionary(a => a.Key, a => a.Value.FromScriptSynchronizationAction());

		public void Check()
		{
			try
			{
				Actions.Check();
			}
			catch (System.AggregateException e)
			{
				// Flattened because engine failures can arrive as nested aggregate exceptions.
				if (e.Flatten().InnerExceptions.OfType<SqlCompareException>().Any())
				{
					// sql compare can't see some files for some reason, should be picked up by source control tooling
					throw new ReadOnlyFilesException(e);
				}
				// Any other aggregate failure is rethrown with its original stack trace.
				throw;
			}
		}

		public void Execute() => Actions.Execute();
	}
}
