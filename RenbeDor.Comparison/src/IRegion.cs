/*
 * A piece of SQL text; IRegions joins regions with no spaces between them.
 */
using System;

namespace RenbeDor.Comparison
{
    public interface IRegion
    {
        string Sql { get; }
    }
}
