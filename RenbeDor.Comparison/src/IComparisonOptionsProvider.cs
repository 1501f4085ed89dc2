namespace RenbeDor.Comparison
{
    /// <summary>
    /// Provides comparison options for a comparison.
    /// </summary>
    public interface IComparisonOptionsProvider
    {
        /// <summary>
        /// Comparison options for the initial build.
        /// </summary>
        IComparisonOptions GetDefault();

        /// <summary>
        /// Generate object existence checks.
        /// </summary>
        IComparisonOptions GetObjectExistenceChecks();

        /// <summary>
        /// Do not generate transaction statements.
        /// </summary>
        IComparisonOptions GetNoTransactions();

        /// <summary>
        /// Do not generate error handling statements.
        /// </summary>
        IComparisonOptions GetNoErrorHandling();

        /// <summary>
        /// Do not generate a comment header on the first line of the generated script.
        /// </summary>
        IComparisonOptions GetDoNotOutputCommentHeader();

        /// <summary>
        /// Include dependencies when changing database objects.
        /// </summary>
        IComparisonOptions GetIncludeDependencies();

        /// <summary>
        /// Drop and then create instead of ALTER.
        /// </summary>
        IComparisonOptions GetDropAndCreateInsteadOfAlter();

        /// <summary>
        /// Disable and re-enable DDL triggers.
        /// </summary>
        IComparisonOptions GetDisableAndReenableDdlTriggers();

        /// <summary>
        /// Split instead-of triggers to separate files.
        /// </summary>
        IComparisonOptions GetSeparateTriggers();

        /// <summary>
        /// Throw an exception if a file cannot be parsed.
        /// </summary>
        IComparisonOptions GetThrowOnFileParseFailed();

        /// <summary>
        /// Excludes changes in extended properties from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreExtendedProperties();

        /// <summary>
        /// Excludes changes in comments which affect the definitions of database objects.
        /// </summary>
        IComparisonOptions GetIgnoreComments();

        /// <summary>
        /// Don't include changes to quoted and nullable settings in generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreQuotedIdentifiersAndAnsiNullSettings();

        /// <summary>
        /// Excludes changes to collation specification from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreCollations();

        /// <summary>
        /// Enforces the column order to be the same in the resulting table.
        /// </summary>
        IComparisonOptions GetForceColumnOrder();

        /// <summary>
        /// Excludes changes to triggers from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreTriggers();

        /// <summary>
        /// Option for ignoring INSTEAD OF triggers only. GetIgnoreTriggers already covers triggers
        /// in general. Every getter here returns a flag set that is merged with
        /// IComparisonOptions.Plus, taken out with Except and tested with Contains.
        /// </summary>
        IComparisonOptions GetIgnoreInsteadOfTriggers();

        /// <summary>
        /// Excludes bindings and their drops from the generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreBindings();

        /// <summary>
        /// Excludes changes to queues which modify the definition from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreQueueEventNotifications();

        /// <summary>
        /// Exludes changes to square brackets from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreSquareBrackets();

        /// <summary>
        /// Option for ignoring the order of elements within WITH clauses. Use Contains on the
        /// combined options to see whether it is already present before adding it with Plus.
        /// </summary>
        IComparisonOptions GetIgnoreWithElementOrder();

        /// <summary>
        /// Causes WITH ENCRYPTION definitions to be ignored from the generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreWithEncryption();

        /// <summary>
        /// Excludes changes to filegroup references from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreFileGroups();

        /// <summary>
        /// Excludes changes to NOT FOR REPLICATION clauses from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreNotForReplication();

        /// <summary>
        /// Excludes changes to fill factor from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreFillFactor();

        /// <summary>
        /// Excludes changes to index lock properties from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreIndexLockProperties();

        /// <summary>
        /// Excludes changes to statistics from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreStatistics();

        /// <summary>
        /// Excludes changes to authorization ownership from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreSchemaObjectAuthorization();

        /// <summary>
        /// Excludes changes regarding statistics norecompute from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreStatisticsNorecompute();

        /// <summary>
        /// Unlike most getters here, this one adds to the comparison instead of ignoring something.
        /// The next filegroup of partition schemes then takes part, and differences in it show up
        /// in generated scripts.
        /// </summary>
        IComparisonOptions GetConsiderNextFilegroupInPartitionSchemes();

        /// <summary>
        /// Excludes changes to indexes from generated scripts. <strong>Use with caution.</strong>
        /// </summary>
        IComparisonOptions GetIgnoreIndexes();

        /// <summary>
        /// Excludes changes to permissions on database objects from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnorePermissions();

        /// <summary>
        /// Excludes changes in the CHECK clause associated with WITH CHECK from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreWithNocheck();

        /// <summary>
        /// Excludes changes in the CHECK clause associated with NOCHECK/WITH CHECK from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreNocheckAndWithNocheck();

        /// <summary>
        /// Excludes changes in data compression from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreDataCompression();

        /// <summary>
        /// Excludes the database and server name from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreDatabaseAndServerName();

        /// <summary>
        /// Option named for ignoring Tsqlt. Like every other getter here, it is merged into
        /// GetDefault with Plus and removed with Except.
        /// </summary>
        IComparisonOptions GetIgnoreTsqlt();

        /// <summary>
        /// Excludes changes to IDENTITY(seed, increment) from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreIdentitySeedAndIncrement();

        /// <summary>
        /// Excludes changes to user properties from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreUserProperties();

        /// <summary>
        /// Option for ignoring users. GetIgnoreUserProperties covers only the properties of users,
        /// so the two are separate flags and can be combined.
        /// </summary>
        IComparisonOptions GetIgnoreUsers();

        /// <summary>
        /// Causes WITH ENCRYPTION to be added to generated scripts for encrypted objects.
        /// </summary>
        IComparisonOptions GetAddWithEncryption();

        /// <summary>
        /// This implies <see cref="GetAddWithEncryption"/>. With modification to handle SQL 2000 objects.
        /// </summary>
        IComparisonOptions GetDecryptPost2KEncryptedObjects();

        /// <summary>
        /// Based on a source database compatibility level, ignore/support particular object types.
        /// </summary>
        IComparisonOptions GetUseCompatibilityLevel();

        /// <summary>
        /// Excludes changes to constraint names regardless of system or user-named.
        /// </summary>
        IComparisonOptions GetIgnoreConstraintNames();

        /// <summary>
        /// Excludes changes to constraint names only for system-named constraints.
        /// </summary>
        IComparisonOptions GetIgnoreSystemNamedConstraintNames();

        /// <summary>
        /// Excludes differences in keys from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreKeys();

        /// <summary>
        /// Excludes changes in certificates and crpytographic keys from the generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreCertificatesAndCryptoKeys();

        /// <summary>
        /// Excludes changes in CHECK constraints from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreChecks();

        /// <summary>
        /// Excludes changes to identity properties from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreIdentityProperties();

        /// <summary>
        /// Excludes changes to trigger order from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreTriggerOrder();

        /// <summary>
        /// Excludes changes to full-text indexing from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreFullTextIndexing();

        /// <summary>
        /// Excludes changes to INSERT, UPDATE, DELETE triggers for tables configured for replication from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreReplicationTriggers();

        /// <summary>
        /// Excludes changes in whitespace from generated scripts.
        /// </summary>
        IComparisonOptions GetIgnoreWhiteSpace();

        /// <summary>
        /// Makes object definitions case-sensitive.
        /// </summary>
        IComparisonOptions GetCaseSensitiveObjectDefinition();

        /// <summary>
        /// Option to add a database USE statement to generated scripts. The script then switches to
        /// the named database before its other statements run.
        /// </summary>
        IComparisonOptions GetAddDatabaseUseStatement();

        /// <summary>
        /// Option to turn off deployment logging. Combine it with GetDefault through Plus; taking
        /// it out again with Except restores the default.
        /// </summary>
        IComparisonOptions GetNoDeploymentLogging();

        /// <summary>
        /// Options that make generated scripts compatible with SSDT.
        /// </summary>
        IComparisonOptions GetSsdtCompatibleOptions();
    }
}
