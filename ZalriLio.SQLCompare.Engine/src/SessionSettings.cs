using System;

namespace ZalriLio.SQLCompare.Engine
{
    /// <summary>
    /// The settings for the comparison job
    /// </summary>
    [Flags]
    public enum SessionSettings
    {
        /// <summary>
        /// Identical records are collected into the single table
        /// </summary>
        IncludeIdenticalRecords = 1 << 0,

        /// <summary>
        /// Distinct records are collected to the single table
        /// </summary>
        IncludeDifferentRecords = 1 << 1,

        /// <summary>
        /// Records which only exist in Left table are collected.
        /// </summary>
        IncludeRecordsInOne = 1 << 2,

        /// <summary>
        /// Records which only exist in Right table are collected
        /// </summary>
        IncludeRecordsInTwo = 1 << 3,

        /// <summary>
        /// Use SQL DataReader for reading left and right data
        /// </summary>
        UseDotNETSQLDataReader = 1 << 4,

        /// <summary>
        /// If data being read is large, use the faster DataReader for reading left and right data
        /// </summary>
        UseLargeBlobSQLDataReader = 1 << 5,

        /// <summary>
        /// Default valies for the session settings.
        /// </summary>
        Default =
            IncludeDifferentRecords | IncludeIdenticalRecords | IncludeRecordsInOne | IncludeRecordsInTwo
    }
}
