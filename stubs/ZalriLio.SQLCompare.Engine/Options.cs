// Stand-in for the maker's engine Options: an immutable set of named comparison flags, with the presets the code names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.SQLCompare.Engine
{
	/// <summary>
	/// Two sets are equal when they hold the same flags. ToString lists the flag names and FromString
	/// reads that list back; the old long form numbers the flags in declaration order.
	/// </summary>
	public sealed class Options
	{
		private static readonly List<string> s_Names = new List<string>();
		private readonly SortedSet<string> m_Flags;

		private Options(IEnumerable<string> flags)
		{
			m_Flags = new SortedSet<string>(flags, StringComparer.Ordinal);
		}

		private static Options Flag(string name)
		{
			s_Names.Add(name);
			return new Options(new[] { name });
		}

		public static readonly Options None = new Options(new string[0]);
		public static readonly Options ObjectExistenceChecks = Flag("ObjectExistenceChecks");
		public static readonly Options NoTransactions = Flag("NoTransactions");
		public static readonly Options NoErrorHandling = Flag("NoErrorHandling");
		public static readonly Options DoNotOutputCommentHeader = Flag("DoNotOutputCommentHeader");
		public static readonly Options IncludeDependencies = Flag("IncludeDependencies");
		public static readonly Options DropAndCreateInsteadOfAlter = Flag("DropAndCreateInsteadOfAlter");
		public static readonly Options DisableAndReenableDdlTriggers = Flag("DisableAndReenableDdlTriggers");
		public static readonly Options SeparateTriggers = Flag("SeparateTriggers");
		public static readonly Options ThrowOnFileParseFailed = Flag("ThrowOnFileParseFailed");
		public static readonly Options IgnoreExtendedProperties = Flag("IgnoreExtendedProperties");
		public static readonly Options IgnoreComments = Flag("IgnoreComments");
		public static readonly Options IgnoreQuotedIdentifiersAndAnsiNullSettings = Flag("IgnoreQuotedIdentifiersAndAnsiNullSettings");
		public static readonly Options IgnoreCollations = Flag("IgnoreCollations");
		public static readonly Options ForceColumnOrder = Flag("ForceColumnOrder");
		public static readonly Options IgnoreTriggers = Flag("IgnoreTriggers");
		public static readonly Options IgnoreInsteadOfTriggers = Flag("IgnoreInsteadOfTriggers");
		public static readonly Options IgnoreBindings = Flag("IgnoreBindings");
		public static readonly Options IgnoreQueueEventNotifications = Flag("IgnoreQueueEventNotifications");
		public static readonly Options IgnoreSquareBrackets = Flag("IgnoreSquareBrackets");
		public static readonly Options IgnoreWithElementOrder = Flag("IgnoreWithElementOrder");
		public static readonly Options IgnoreWithEncryption = Flag("IgnoreWithEncryption");
		public static readonly Options IgnoreFileGroups = Flag("IgnoreFileGroups");
		public static readonly Options IgnoreNotForReplication = Flag("IgnoreNotForReplication");
		public static readonly Options IgnoreFillFactor = Flag("IgnoreFillFactor");
		public static readonly Options IgnoreIndexLockProperties = Flag("IgnoreIndexLockProperties");
		public static readonly Options IgnoreStatistics = Flag("IgnoreStatistics");
		public static readonly Options IgnoreSchemaObjectAuthorization = Flag("IgnoreSchemaObjectAuthorization");
		public static readonly Options IgnoreStatisticsNorecompute = Flag("IgnoreStatisticsNorecompute");
		public static readonly Options ConsiderNextFilegroupInPartitionSchemes = Flag("ConsiderNextFilegroupInPartitionSchemes");
		public static readonly Options IgnoreIndexes = Flag("IgnoreIndexes");
		public static readonly Options IgnorePermissions = Flag("IgnorePermissions");
		public static readonly Options IgnoreWithNocheck = Flag("IgnoreWithNocheck");
		public static readonly Options IgnoreNocheckAndWithNocheck = Flag("IgnoreNocheckAndWithNocheck");
		public static readonly Options IgnoreDataCompression = Flag("IgnoreDataCompression");
		public static readonly Options IgnoreDatabaseAndServerName = Flag("IgnoreDatabaseAndServerName");
		public static readonly Options IgnoreTSQLT = Flag("IgnoreTSQLT");
		public static readonly Options IgnoreIdentitySeedAndIncrement = Flag("IgnoreIdentitySeedAndIncrement");
		public static readonly Options IgnoreUserProperties = Flag("IgnoreUserProperties");
		public static readonly Options IgnoreUsers = Flag("IgnoreUsers");
		public static readonly Options AddWithEncryption = Flag("AddWithEncryption");
		public static readonly Options DecryptPost2kEncryptedObjects = Flag("DecryptPost2kEncryptedObjects");
		public static readonly Options UseCompatibilityLevel = Flag("UseCompatibilityLevel");
		public static readonly Options IgnoreConstraintNames = Flag("IgnoreConstraintNames");
		public static readonly Options IgnoreSystemNamedConstraintNames = Flag("IgnoreSystemNamedConstraintNames");
		public static readonly Options IgnoreKeys = Flag("IgnoreKeys");
		public static readonly Options IgnoreCertificatesAndCryptoKeys = Flag("IgnoreCertificatesAndCryptoKeys");
		public static readonly Options IgnoreChecks = Flag("IgnoreChecks");
		public static readonly Options IgnoreIdentityProperties = Flag("IgnoreIdentityProperties");
		public static readonly Options IgnoreTriggerOrder = Flag("IgnoreTriggerOrder");
		public static readonly Options IgnoreFullTextIndexing = Flag("IgnoreFullTextIndexing");
		public static readonly Options IgnoreReplicationTriggers = Flag("IgnoreReplicationTriggers");
		public static readonly Options IgnoreWhiteSpace = Flag("IgnoreWhiteSpace");
		public static readonly Options CaseSensitiveObjectDefinition = Flag("CaseSensitiveObjectDefinition");
		public static readonly Options AddDatabaseUseStatement = Flag("AddDatabaseUseStatement");
		public static readonly Options NoDeploymentLogging = Flag("NoDeploymentLogging");
		public static readonly Options NoSQLPlumbing = Flag("NoSQLPlumbing");
		public static readonly Options ForceSyncScriptGeneration = Flag("ForceSyncScriptGeneration");
		public static readonly Options IgnoreMigrationScripts = Flag("IgnoreMigrationScripts");
		public static readonly Options SsdtCompatibleOptions = Flag("SsdtCompatibleOptions");

		public static readonly Options Default = None.Plus(DecryptPost2kEncryptedObjects).Plus(IgnoreFillFactor).Plus(IgnoreWhiteSpace)
			.Plus(IncludeDependencies).Plus(IgnoreFileGroups).Plus(IgnoreUserProperties).Plus(IgnoreWithElementOrder)
			.Plus(IgnoreDatabaseAndServerName).Plus(IgnoreSystemNamedConstraintNames);

		public bool AreAnyEnabled(Options options)
		{
			return m_Flags.Overlaps(options.m_Flags);
		}

		public bool AreAllEnabled(Options options)
		{
			return m_Flags.IsSupersetOf(options.m_Flags);
		}

		public Options Plus(Options options)
		{
			return new Options(m_Flags.Union(options.m_Flags));
		}

		public Options Except(Options options)
		{
			return new Options(m_Flags.Except(options.m_Flags));
		}

		public Options Except(Options[] options)
		{
			return options.Aggregate(this, (result, option) => result.Except(option));
		}

		public Options SetOptions(Options options, bool enabled)
		{
			return enabled ? Plus(options) : Except(options);
		}

		public static Options FromString(string text)
		{
			var names = (text ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(name => name.Trim()).ToList();
			var unknown = names.FirstOrDefault(name => !s_Names.Contains(name));
			if (unknown != null)
				throw new UnknownOptionException(unknown);
			return new Options(names);
		}

		public static Options FromOldOptionsLong(long options)
		{
			return new Options(s_Names.Take(64).Where((name, bit) => (options & (1L << bit)) != 0));
		}

		public override string ToString()
		{
			return string.Join(", ", m_Flags);
		}

		public override bool Equals(object obj)
		{
			var other = obj as Options;
			return other != null && m_Flags.SetEquals(other.m_Flags);
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		public static bool operator ==(Options left, Options right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(Options left, Options right)
		{
			return !Equals(left, right);
		}
	}

	public class UnknownOptionException : Exception
	{
		public UnknownOptionException(string option) : base("Unknown option: " + option)
		{
		}
	}
}
