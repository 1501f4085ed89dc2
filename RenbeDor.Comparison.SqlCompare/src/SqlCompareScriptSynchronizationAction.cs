using System;
using System.Reflection;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;
using ZalriLio.SQLCompare.Engine.UIProject;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison.SqlCompare
{
	/// <summary>
	/// Abstraction over a ScriptSynchronizationAction instance from the SQL Compare engine.
	/// </summary>
	/// <remarks>
	/// The <see cref="SqlCompareScriptSynchronizationAction.FileName"/> property exists to support cross-platform path resolution.
	/// We need to be able to resolve the relative path (obtained from the engine) to a platform-specific absolute path.
	/// </remarks>
	internal class SqlCompareScriptSynchronizationAction : IScriptSynchronizationAction
	{
		/// <summary>
		/// Wraps an engine action so its file name can be rewritten with a platform-specific
		/// absolute path.
		/// </summary>
		public SqlCompareScriptSynchronizationAction(ScriptSynchronizationAction action) => Action = action;

		private ScriptSynchronizationAction Action { get; }

		public string FileName
		{
			get => Action.FileName;
			set
			{
				// Set by reflection through the engine property of the same name, converting the
				// value to that property's type.
				var property = typeof(ScriptSynchronizationAction).GetProperty(nameof(FileName));
				property.SetValue(Action, Convert.ChangeType(value, property.PropertyType), null);
			}
		}

		public DatabaseObjectType ObjectType => Action.DatabaseObjectType.FromObjectType();
	}
}
