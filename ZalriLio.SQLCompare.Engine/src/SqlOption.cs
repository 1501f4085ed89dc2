using System;
using ZalriLio.Shared.Utils;
using ZalriLio.Shared.Utils.SmartAssembly;

namespace ZalriLio.SQLCompare.Engine
{
    #region SqlOptions

    /// <summary>
    /// The options which affect how SQL is generated.
    /// </summary>
    [Flags]
    [DoNotObfuscateType]
    public enum SqlOptions
    {
        /// <summary>
        /// Flag values. Bit 9 (1 &lt;&lt; 9) is not assigned.
        /// </summary>
        None = 0,
        /// <summary>
        /// Disable triggers during deployment.
        /// </summary>
        [OptionDescriptionDC("NAME_TRIGGERS", "TEXT_TRIGGERS")]
        DisableTriggers = 1 << 0,

        /// <summary>
        /// Disable foreign keys during deployment.
        /// </summary>
        [OptionDescriptionDC("NAME_FOREIGN", "TEXT_FOREIGN")]
        DisableKeys = 1 << 1,

        /// <summary>
        /// Drop and recreate constraints and indexes
        /// </summary>
        [OptionDescriptionDC("NAME_KEYS", "TEXT_KEYS")]
        DropConstraintsAndIndexes = 1 << 2,

        /// <summary>
        /// Output comment header in deployment script
        /// </summary>
        [OptionDescriptionDC("NAME_COMMENTS", "TEXT_COMMENTS")]
        OutputCommentHeader = 1 << 3,

        /// <summary>
        /// Don't use transactions in deployment script
        /// </summary>
        [OptionDescriptionDC("NAME_TRANS", "TEXT_TRANS")]
        DontUseTransactions = 1 << 4,

        /// <summary>
        /// Output CLR assemblies as a binary
        /// </summary>
        [OptionDescriptionDC("NAME_TRANSPORT_CLR_BINARY", "TEXT_TRANSPORT_CLR_BINARY")]
        TransportCLRBinary = 1 << 5,

        /// <summary>
        /// Disable server level ddl triggers during deployment.
        /// </summary>
        [OptionDescriptionDC("NAME_DDL_TRIGGER_DISABLE", "TEXT_DDL_TRIGGER_DISABLE")]
        DDLTriggerDisable = 1 << 6,

        /// <summary>
        /// Output the supporting comment above the SQL statement
        /// </summary>
        [OptionDescriptionDC("NAME_SQL_COMMENTS", "TEXT_SQL_COMMENTS")]
        DontOutputComments = 1 << 7,

        /// <summary>
        /// Reseed the identity values to new value on a table after data copy
        /// </summary>
        [OptionDescriptionDC("NAME_RESEED_IDENTITY", "TEXT_RESEED_IDENTITY")]
        ReseedIdentity = 1 << 8,

        /// <summary>
        /// Skip FK checks during deployment.
        /// </summary>
        [OptionDescriptionDC("NAME_SKIPFKCHECKS", "TEXT_SKIPFKCHECKS")]
        SkipFkChecks = 1 << 10,

        /// <summary>
        /// Settings that are recommended as the defaults.
        /// </summary>
        [OptionDescriptionDC("NAME_DEFAULT", "TEXT_DEFAULT")]
        Default = DisableKeys | OutputCommentHeader
    }

    #endregion

    #region Comparison Options

    /// <summary>
    /// Options which affect how comparisons are performed
    /// </summary>
    [Flags]
    [DoNotObfuscateType]
    public enum ComparisonOptions
    {
        /// <summary>
        /// Settings that are recommended as the defaults.
        /// </summary>
        [OptionDescriptionDC("NAME_DEFAULT", "TEXT_DEFAULT")]
        Default = 0,
        /// <summary>
        /// Same value as Default. Parsing or formatting 0 may yield either name.
        /// </summary>
        None = 0,

        /// <summary>
        /// Ignore trailing spaces when comparing char and varchar types.
        /// </summary>
        [OptionDescriptionDC("NAME_SPACES", "TEXT_SPACES")]
        TrimTrailingSpaces = 1 << 0,

        /// <summary>
        /// Force Binary Collations when the backup's binary collation does not match the current computer
        /// </summary>
        [OptionDescriptionDC("NAME_BINARY", "TEXT_BINARY")]
        ForceBinaryCollation = 1 << 1,

        /// <summary>
        /// Use Checksums to check for table equality is some records and only if data is only incrementally different. 
        /// </summary>
        [OptionDescriptionDC("NAME_CHECKSUM", "TEXT_CHECKSUM")]
        UseChecksumComparison = 1 << 2,

        /// <summary>
        /// Compress temporary Databases downloaded to the SQL Compare Directory
        /// </summary>
        [OptionDescriptionDC("NAME_COMPRESSION", "TEXT_COMPRESSION")]
        CompressTemporaryFiles = 1 << 3,

        /// <summary>
        /// Compare Empty String field as NULL
        /// </summary>
        [OptionDescriptionDC("NAME_EMPTYSTRING_AS_NULL", "TEXT_EMPTYSTRING_AS_NULL")]
        TreatEmptyStringAsNull = 1 << 4,

        /// <summary>
        /// Use full CASE SENSITIVE collation to compare data
        /// </summary>
        [OptionDescriptionDC("NAME_FULL_PRECISION", "TEXT_FULL_PRECISION")]
        UseFullPrecisionForComparison = 1 << 5,
    }

    #endregion
}
