/*
 * Kinds of schema difference; the Description attribute on the first four holds a SQL keyword,
 * empty for Equal.
 */
using System;
using System.ComponentModel;

namespace RenbeDor.Comparison
{
    public enum DatabaseDifferenceType
    {
        [Description("CREATE")]
        OnlyIn1,
        [Description("DROP")]
        OnlyIn2,
        [Description("ALTER")]
        Different,
        [Description("")]
        Equal,
        DifferentObjectsWithSameIdentifier
    }
}
