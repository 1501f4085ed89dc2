using System;
using ZalriLio.Versioning.Engine.Api;

namespace RenbeDor.Comparison
{
    /// <summary>
    /// Database objects which can be individually addressed.
    /// </summary>
    public interface ITSqlObject : IEquatable<ITSqlObject>
    {
        /// <summary>
        /// Equality comes from IEquatable&lt;ITSqlObject&gt;; the names give three levels of
        /// qualification.
        /// </summary>
        string FullyQualifiedName { get; }
        string QualifiedName { get; }
        string Owner { get; }
        string Name { get; }
        DatabaseObjectType Type { get; }
    }
}
