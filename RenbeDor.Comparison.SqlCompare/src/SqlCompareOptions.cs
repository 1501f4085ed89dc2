/*
 * Adapts the comparison engine's option flags to the IComparisonOptions and
 * IComparisonOptionsProvider interfaces. SqlCompareOptions holds one engine Options value and
 * answers Contains, Plus and Except in three steps: it turns the other operand into engine options
 * with ToOptions, lets the engine combine or test the two, and wraps any resulting set with
 * FromOptions. SqlCompareOptionsProvider keeps no fields. Each of its getters reads one static
 * engine preset and wraps it through SqlCompareConvert.FromOptions. Callers build a set by
 * starting from GetDefault and chaining Plus and Except with the results of other getters.
 */
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.UIProject;

namespace RenbeDor.Comparison.SqlCompare
{
	/// <summary>
	/// Set operations over engine option flags; each result is a new wrapper and the receiver is
	/// left unchanged.
	/// </summary>
	internal class SqlCompareOptions : IComparisonOptions
	{
		/// <summary>
		/// The engine value is stored as given and is the only state here. Contains, Plus and
		/// Except all read it, and none of them writes it.
		/// </summary>
		public SqlCompareOptions(Options options) => Options = options;

		/// <summary>
		/// Get-only with no setter, so a wrapper stands for the same engine value for its whole
		/// life. Being internal, only code in this assembly can reach that value behind the
		/// interface.
		/// </summary>
		internal Options Options { get; }

		/// <summary>
		/// True when any flag of the argument is enabled here, not only when all of them are.
		/// </summary>
		public bool Contains(IComparisonOptions options) => Options.AreAnyEnabled(options.ToOptions());

		/// <summary>
		/// The receiver is the left operand and the argument is the right one, both as engine
		/// options. The argument may be any IComparisonOptions, since only its ToOptions result is
		/// used. For example, GetDefault().Plus(GetIgnoreComments()) asks the engine to add the
		/// IgnoreComments preset to the default set and returns that combination wrapped.
		/// </summary>
		public IComparisonOptions Plus(IComparisonOptions options) => Options.Plus(options.ToOptions()).FromOptions();

		/// <summary>
		/// Same path as Plus, but through the engine's Except, and here operand order matters.
		/// a.Except(b) asks the engine to remove b's flags from a's set; b.Except(a) is a different
		/// request.
		/// </summary>
		public IComparisonOptions Except(IComparisonOptions options) => Options.Except(options.ToOptions()).FromOptions();
	}

	/// <summary>
	/// Hands out each named engine option set as a wrapper, one method per preset.
	/// </summary>
	public class SqlCompareOptionsProvider : IComparisonOptionsProvider
	{
		/// <summary>
		/// The engine's default set, usually the base that other options are added to or removed
		/// from with Plus and Except.
		/// </summary>
		public IComparisonOptions GetDefault()
			=> SqlCompareConvert.FromOptions(Options.Default);

		/// <summary>
		/// Each remaining getter wraps the engine preset of the same name and nothing more, so the
		/// methods differ only in which flag they return.
		/// </summary>
		public IComparisonOptions GetObjectExistenceChecks()
			=> SqlCompareConvert.FromOptions(Options.ObjectExistenceChecks);

		/// <summary>
		/// These presets are meant to be combined with Plus and Except rather than used one by one.
		/// </summary>
		public IComparisonOptions GetNoTransactions()
			=> SqlCompareConvert.FromOptions(Options.NoTransactions);

		/// <summary>
		/// Like the getters above, this returns a single preset rather than a full working set. To
		/// switch it on alongside the defaults, pass it to Plus on a base such as GetDefault().
		/// </summary>
		public IComparisonOptions GetNoErrorHandling()
			=> SqlCompareConvert.FromOptions(Options.NoErrorHandling);

		public IComparisonOptions GetDoNotOutputCommentHeader()
			=> SqlCompareConvert.FromOptions(Options.DoNotOutputCommentHeader);

		public IComparisonOptions GetIncludeDependencies()
			=> SqlCompareConvert.FromOptions(Options.IncludeDependencies);

		/// <summary>
		/// The provider has no getter for the opposite behaviour. To take this flag out of a set
		/// that has it, pass this result to Except on that set.
		/// </summary>
		public IComparisonOptions GetDropAndCreateInsteadOfAlter()
			=> SqlCompareConvert.FromOptions(Options.DropAndCreateInsteadOfAlter);

		public IComparisonOptions GetDisableAndReenableDdlTriggers()
			=> SqlCompareConvert.FromOptions(Options.DisableAndReenableDdlTriggers);

		public IComparisonOptions GetSeparateTriggers()
			=> SqlCompareConvert.FromOptions(Options.SeparateTriggers);

		public IComparisonOptions GetThrowOnFileParseFailed()
			=> SqlCompareConvert.FromOptions(Options.ThrowOnFileParseFailed);

		public IComparisonOptions GetIgnoreExtendedProperties()
			=> SqlCompareConvert.FromOptions(Options.IgnoreExtendedProperties);

		public IComparisonOptions GetIgnoreComments()
			=> SqlCompareConvert.FromOptions(Options.IgnoreComments);

		public IComparisonOptions GetIgnoreQuotedIdentifiersAndAnsiNullSettings()
			=> SqlCompareConvert.FromOptions(Options.IgnoreQuotedIdentifiersAndAnsiNullSettings);

		public IComparisonOptions GetIgnoreCollations()
			=> SqlCompareConvert.FromOptions(Options.IgnoreCollations);

		public IComparisonOptions GetForceColumnOrder()
			=> SqlCompareConvert.FromOptions(Options.ForceColumnOrder);

		public IComparisonOptions GetIgnoreTriggers()
			=> SqlCompareConvert.FromOptions(Options.IgnoreTriggers);

		/// <summary>
		/// GetIgnoreTriggers and GetIgnoreInsteadOfTriggers wrap two separate engine presets, and
		/// neither getter includes the other. A set holding both is built with Plus, as in
		/// GetIgnoreTriggers().Plus(GetIgnoreInsteadOfTriggers()).
		/// </summary>
		public IComparisonOptions GetIgnoreInsteadOfTriggers()
			=> SqlCompareConvert.FromOptions(Options.IgnoreInsteadOfTriggers);

		public IComparisonOptions GetIgnoreBindings()
			=> SqlCompareConvert.FromOptions(Options.IgnoreBindings);

		public IComparisonOptions GetIgnoreQueueEventNotifications()
			=> SqlCompareConvert.FromOptions(Options.IgnoreQueueEventNotifications);

		public IComparisonOptions GetIgnoreSquareBrackets()
			=> SqlCompareConvert.FromOptions(Options.IgnoreSquareBrackets);

		public IComparisonOptions GetIgnoreWithElementOrder()
			=> SqlCompareConvert.FromOptions(Options.IgnoreWithElementOrder);

		public IComparisonOptions GetIgnoreWithEncryption()
			=> SqlCompareConvert.FromOptions(Options.IgnoreWithEncryption);

		public IComparisonOptions GetIgnoreFileGroups()
			=> SqlCompareConvert.FromOptions(Options.IgnoreFileGroups);

		public IComparisonOptions GetIgnoreNotForReplication()
			=> SqlCompareConvert.FromOptions(Options.IgnoreNotForReplication);

		public IComparisonOptions GetIgnoreFillFactor()
			=> SqlCompareConvert.FromOptions(Options.IgnoreFillFactor);

		public IComparisonOptions GetIgnoreIndexLockProperties()
			=> SqlCompareConvert.FromOptions(Options.IgnoreIndexLockProperties);

		public IComparisonOptions GetIgnoreStatistics()
			=> SqlCompareConvert.FromOptions(Options.IgnoreStatistics);

		public IComparisonOptions GetIgnoreSchemaObjectAuthorization()
			=> SqlCompareConvert.FromOptions(Options.IgnoreSchemaObjectAuthorization);

		public IComparisonOptions GetIgnoreStatisticsNorecompute()
			=> SqlCompareConvert.FromOptions(Options.IgnoreStatisticsNorecompute);

		public IComparisonOptions GetConsiderNextFilegroupInPartitionSchemes()
			=> SqlCompareConvert.FromOptions(Options.ConsiderNextFilegroupInPartitionSchemes);

		public IComparisonOptions GetIgnoreIndexes()
			=> SqlCompareConvert.FromOptions(Options.IgnoreIndexes);

		public IComparisonOptions GetIgnorePermissions()
			=> SqlCompareConvert.FromOptions(Options.IgnorePermissions);

		public IComparisonOptions GetIgnoreWithNocheck()
			=> SqlCompareConvert.FromOptions(Options.IgnoreWithNocheck);

		/// <summary>
		/// Wraps its own engine preset, distinct from the one behind GetIgnoreWithNocheck. Any
		/// overlap between the two is whatever the engine's AreAnyEnabled reports when Contains is
		/// asked; nothing is inferred in this class.
		/// </summary>
		public IComparisonOptions GetIgnoreNocheckAndWithNocheck()
			=> SqlCompareConvert.FromOptions(Options.IgnoreNocheckAndWithNocheck);

		public IComparisonOptions GetIgnoreDataCompression()
			=> SqlCompareConvert.FromOptions(Options.IgnoreDataCompression);

		public IComparisonOptions GetIgnoreDatabaseAndServerName()
			=> SqlCompareConvert.FromOptions(Options.IgnoreDatabaseAndServerName);

		/// <summary>
		/// The engine spells this preset IgnoreTSQLT; only the name of this method differs.
		/// </summary>
		public IComparisonOptions GetIgnoreTsqlt()
			=> SqlCompareConvert.FromOptions(Options.IgnoreTSQLT);

		public IComparisonOptions GetIgnoreIdentitySeedAndIncrement()
			=> SqlCompareConvert.FromOptions(Options.IgnoreIdentitySeedAndIncrement);

		public IComparisonOptions GetIgnoreUserProperties()
			=> SqlCompareConvert.FromOptions(Options.IgnoreUserProperties);

		public IComparisonOptions GetIgnoreUsers()
			=> SqlCompareConvert.FromOptions(Options.IgnoreUsers);

		public IComparisonOptions GetAddWithEncryption()
			=> SqlCompareConvert.FromOptions(Options.AddWithEncryption);

		/// <summary>
		/// The engine spells this preset DecryptPost2kEncryptedObjects with a lower-case k.
		/// </summary>
		public IComparisonOptions GetDecryptPost2KEncryptedObjects()
			=> SqlCompareConvert.FromOptions(Options.DecryptPost2kEncryptedObjects);

		public IComparisonOptions GetUseCompatibilityLevel()
			=> SqlCompareConvert.FromOptions(Options.UseCompatibilityLevel);

		public IComparisonOptions GetIgnoreConstraintNames()
			=> SqlCompareConvert.FromOptions(Options.IgnoreConstraintNames);

		/// <summary>
		/// Independent of GetIgnoreConstraintNames: neither getter reads the other, so a set that
		/// needs both must be joined with Plus.
		/// </summary>
		public IComparisonOptions GetIgnoreSystemNamedConstraintNames()
			=> SqlCompareConvert.FromOptions(Options.IgnoreSystemNamedConstraintNames);

		public IComparisonOptions GetIgnoreKeys()
			=> SqlCompareConvert.FromOptions(Options.IgnoreKeys);

		public IComparisonOptions GetIgnoreCertificatesAndCryptoKeys()
			=> SqlCompareConvert.FromOptions(Options.IgnoreCertificatesAndCryptoKeys);

		public IComparisonOptions GetIgnoreChecks()
			=> SqlCompareConvert.FromOptions(Options.IgnoreChecks);

		public IComparisonOptions GetIgnoreIdentityProperties()
			=> SqlCompareConvert.FromOptions(Options.IgnoreIdentityProperties);

		public IComparisonOptions GetIgnoreTriggerOrder()
			=> SqlCompareConvert.FromOptions(Options.IgnoreTriggerOrder);

		public IComparisonOptions GetIgnoreFullTextIndexing()
			=> SqlCompareConvert.FromOptions(Options.IgnoreFullTextIndexing);

		public IComparisonOptions GetIgnoreReplicationTriggers()
			=> SqlCompareConvert.FromOptions(Options.IgnoreReplicationTriggers);

		/// <summary>
		/// As a worked check,
		/// GetDefault().Plus(GetIgnoreWhiteSpace()).Contains(GetIgnoreWhiteSpace()) first builds
		/// the combined engine value, then routes the test through AreAnyEnabled on that value.
		/// </summary>
		public IComparisonOptions GetIgnoreWhiteSpace()
			=> SqlCompareConvert.FromOptions(Options.IgnoreWhiteSpace);

		public IComparisonOptions GetCaseSensitiveObjectDefinition()
			=> SqlCompareConvert.FromOptions(Options.CaseSensitiveObjectDefinition);

		public IComparisonOptions GetAddDatabaseUseStatement()
			=> SqlCompareConvert.FromOptions(Options.AddDatabaseUseStatement);

		public IComparisonOptions GetNoDeploymentLogging()
			=> SqlCompareConvert.FromOptions(Options.NoDeploymentLogging);

		/// <summary>
		/// The provider holds no fields, so this getter and every other one can be called on any
		/// instance and in any order. Each call reads the engine's static preset at that moment.
		/// </summary>
		public IComparisonOptions GetSsdtCompatibleOptions()
			=> SqlCompareConvert.FromOptions(Options.SsdtCompatibleOptions);
	}
}
