// Stand-in for the maker's engine script-folder reading and writing: ZalriLioDatabaseInfo.xml and the folder synchronization actions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ZalriLio.SQLCompare.Engine.ReadFromFolder;

namespace ZalriLio.SQLCompare.Engine.ReadFromFolder
{
	/// <summary>
	/// What ZalriLioDatabaseInfo.xml says about a scripts folder: the server version and the
	/// subfolder ("prefix") for each object kind.
	/// </summary>
	public class ScriptDatabaseInformation
	{
		public int? ServerVersionNumber { get; set; }

		internal Dictionary<string, string> Prefixes { get; private set; } = new Dictionary<string, string>();

		public ScriptDatabaseInformation Clone()
		{
			return new ScriptDatabaseInformation { ServerVersionNumber = ServerVersionNumber, Prefixes = new Dictionary<string, string>(Prefixes) };
		}

		internal static string ToLocalPath(string prefix)
		{
			return prefix.Replace('\\', Path.DirectorySeparatorChar);
		}

		internal string RelativePathFor(SchemaObject schemaObject)
		{
			string prefix;
			Prefixes.TryGetValue(schemaObject.ObjectType.ToString(), out prefix);
			var fileName = (schemaObject.HasOwner() ? schemaObject.Owner + "." : "") + schemaObject.Name + ".sql";
			return string.IsNullOrEmpty(prefix) ? fileName : Path.Combine(ToLocalPath(prefix), fileName);
		}
	}

	public class ScriptSynchronizationAction
	{
		internal ScriptSynchronizationAction(string folder, string fileName, ObjectType objectType, string script)
		{
			Folder = folder;
			FileName = fileName;
			DatabaseObjectType = objectType;
			Script = script;
		}

		/// <summary>
		/// Relative to the scripts folder until set to a full path.
		/// </summary>
		public string FileName { get; private set; }
		public ObjectType DatabaseObjectType { get; }

		/// <summary>
		/// Null when the file is to be deleted.
		/// </summary>
		internal string Script { get; }
		internal string Folder { get; }
		internal string FullPath => Path.IsPathRooted(FileName) ? FileName : Path.Combine(Folder, FileName);
	}

	public class ScriptSynchronizationActions
	{
		internal ScriptSynchronizationActions(IDictionary<string, ScriptSynchronizationAction> actions)
		{
			SynchronizationActions = actions;
		}

		public IDictionary<string, ScriptSynchronizationAction> SynchronizationActions { get; }

		/// <summary>
		/// Throws an AggregateException of SqlCompareExceptions, one per read-only file to change.
		/// </summary>
		public void Check()
		{
			var errors = SynchronizationActions.Values
				.Where(a => File.Exists(a.FullPath) && (File.GetAttributes(a.FullPath) & FileAttributes.ReadOnly) != 0)
				.Select(a => new SqlCompareException("The file " + a.FullPath + " is read-only."))
				.ToList();
			if (errors.Count > 0)
				throw new AggregateException(errors);
		}

		public void Execute()
		{
			foreach (var action in SynchronizationActions.Values)
			{
				if (action.Script == null)
				{
					File.Delete(action.FullPath);
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(action.FullPath));
				File.WriteAllText(action.FullPath, action.Script);
			}
		}
	}
}

namespace ZalriLio.SQLCompare.Engine.Registration.ReadFromFolder
{
	[Flags]
	public enum FolderInformationErrors
	{
		None = 0,
		InvalidPath = 1,
		DatabaseInformationIsNull = 2,
		ServerVersionMissing = 4
	}

	public static class FolderUtils
	{
		public const string DatabaseInformationFileName = "ZalriLioDatabaseInfo.xml";

		/// <summary>
		/// Reads the folder's ZalriLioDatabaseInfo.xml. False when the folder or the file is missing or
		/// unreadable; a DatabaseVersion that is not a number is reported as ServerVersionMissing.
		/// </summary>
		public static bool TryLoadScriptDatabaseInfomation(string path, out ScriptDatabaseInformation information, out FolderInformationErrors errors)
		{
			information = null;
			errors = FolderInformationErrors.None;
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
			{
				errors = FolderInformationErrors.InvalidPath;
				return false;
			}
			XElement root;
			try
			{
				root = XElement.Load(Path.Combine(path, DatabaseInformationFileName));
			}
			catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
			{
				errors = FolderInformationErrors.DatabaseInformationIsNull;
				return false;
			}
			information = new ScriptDatabaseInformation();
			int version;
			if (int.TryParse((string)root.Element("DatabaseVersion"), out version))
				information.ServerVersionNumber = version;
			else
				errors |= FolderInformationErrors.ServerVersionMissing;
			var prefixes = root.Element("WriteToFileOptions")?.Element("Prefixes");
			foreach (var prefix in prefixes?.Elements() ?? Enumerable.Empty<XElement>())
				information.Prefixes[prefix.Name.LocalName] = prefix.Value.Trim();
			return true;
		}
	}
}
