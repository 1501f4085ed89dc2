// Stand-in for the maker's engine deployment Work: writes the selected differences as a plain script, or as script-folder file actions.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.Shared.ComparisonInterfaces.Deployment;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace ZalriLio.SQLCompare.Engine.Deployment
{
	public interface IWork
	{
		void BuildFromDifferences(Differences differences, Options options, bool runOnTwo);
		void BuildFromDifferences(Differences differences, Options options, bool runOnTwo, ScriptDatabaseInformation information);
		IExecutionBlock ExecutionBlock { get; }
		ScriptSynchronizationActions ScriptSynchronizationActions { get; }
		IEnumerable<IDeploymentMessage> Messages { get; }
		IEnumerable<IDeploymentMessage> Warnings { get; }
	}

	/// <summary>
	/// Only selected differences are built. The script drops the target's object and runs the
	/// source's script text; the stand-in does no analysis, so there are no messages or warnings.
	/// </summary>
	public class Work : IWork
	{
		public IExecutionBlock ExecutionBlock { get; private set; }
		public ScriptSynchronizationActions ScriptSynchronizationActions { get; private set; }
		public IEnumerable<IDeploymentMessage> Messages { get; } = new List<IDeploymentMessage>();
		public IEnumerable<IDeploymentMessage> Warnings { get; } = new List<IDeploymentMessage>();

		public void BuildFromDifferences(Differences differences, Options options, bool runOnTwo)
		{
			var script = new StringBuilder();
			foreach (var difference in differences.Where(d => d.Selected && d.Type != DifferenceType.Equal))
			{
				var source = (SchemaObject)(runOnTwo ? difference.ObjectIn1 : difference.ObjectIn2);
				var target = (SchemaObject)(runOnTwo ? difference.ObjectIn2 : difference.ObjectIn1);
				if (target != null)
					script.AppendLine($"DROP {Keyword(target.ObjectType)} {target.QualifiedName}").AppendLine("GO");
				if (source != null)
					script.AppendLine(source.Script.TrimEnd()).AppendLine("GO");
			}
			ExecutionBlock = new ExecutionBlock(script.ToString());
		}

		/// <summary>
		/// The target is the scripts folder the second database was registered from: each source
		/// object is written to its file there, and files of objects only in the folder are deleted.
		/// </summary>
		public void BuildFromDifferences(Differences differences, Options options, bool runOnTwo, ScriptDatabaseInformation information)
		{
			BuildFromDifferences(differences, options, runOnTwo);
			var folder = (runOnTwo ? differences.Database2 : differences.Database1).FolderPath;
			var actions = new Dictionary<string, ScriptSynchronizationAction>();
			foreach (var difference in differences.Where(d => d.Selected && d.Type != DifferenceType.Equal))
			{
				var source = (SchemaObject)(runOnTwo ? difference.ObjectIn1 : difference.ObjectIn2);
				var target = (SchemaObject)(runOnTwo ? difference.ObjectIn2 : difference.ObjectIn1);
				var targetPath = target?.ScriptSource.FileInfo == null ? null : RelativePath(folder, target.ScriptSource.FileInfo.FullName);
				if (target != null && targetPath != null && (source == null || source.ObjectType != target.ObjectType))
					actions[targetPath] = new ScriptSynchronizationAction(folder, targetPath, target.ObjectType, null);
				if (source != null)
				{
					var path = source.ObjectType == target?.ObjectType && targetPath != null ? targetPath : information.RelativePathFor(source);
					actions[path] = new ScriptSynchronizationAction(folder, path, source.ObjectType, source.Script);
				}
			}
			ScriptSynchronizationActions = new ScriptSynchronizationActions(actions);
		}

		private static string RelativePath(string folder, string file)
		{
			var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return file.StartsWith(root) ? file.Substring(root.Length) : file;
		}

		private static string Keyword(ObjectType objectType)
		{
			switch (objectType)
			{
				case ObjectType.StoredProcedure: return "PROCEDURE";
				case ObjectType.UserDefinedType: return "TYPE";
				case ObjectType.SequenceObject: return "SEQUENCE";
				case ObjectType.DdlTrigger: return "TRIGGER";
				default: return objectType.ToString().ToUpperInvariant();
			}
		}
	}
}
