namespace ZalriLio.Versioning.Engine.Api
{
    /// <summary>
    /// The filter file and the tool's own objects to hide from a comparison's differences.
    /// </summary>
    public interface IComparisonFilterSettings
    {
        string FilterPath { get; }
        string InternalObjMigrationLogSchemaName { get; }
        string InternalObjMigrationTableName { get; }
        string InternalObjMigrationViewName { get; }
        string InternalObjSnapshotTableName { get; }
    }
}
