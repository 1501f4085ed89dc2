/*
 * Turns user-supplied object type names into DatabaseObjectType values. Each name is tried as
 * written, then with trailing s characters removed, then with a trailing "ies" replaced by "y".
 * Empty and unparseable entries are skipped. Null input, or input yielding no valid type, returns
 * the given defaults.
 */
using System;
using System.Collections.Generic;
using RenbeDor.Comparison;
using RenbeDor.Extensions;

namespace RenbeDor.SqlCompare
{
    public static class CompareObjectTypeReader
    {
        internal static DatabaseObjectType[] GetObjectTypesFromList(List<string> inputObjectTypes, DatabaseObjectType[] defaultObjectTypes)
        {
            if (inputObjectTypes == null)
            {
                return defaultObjectTypes;
            }
            var objectTypes = new List<DatabaseObjectType>();
            foreach (var type in inputObjectTypes)
            {
                // Only the exact empty string is skipped; whitespace still goes through parsing
                // and simply fails.
                if (!type.Equals(String.Empty))
                {
                    DatabaseObjectType dbObject;
                    // The generic Enum.TryParse is case-sensitive and also accepts numeric
                    // strings, so "3" maps to the member with value 3.
                    var success = Enum.TryParse(type, out dbObject);

                    // try removing outer 's' (Triggers or Procedures case)
                    if (!success && type.EndsWith("s", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // TrimEnd strips every trailing s or S, so "Triggers" becomes "Trigger"
                        // and "Procedures" becomes "Procedure".
                        success = Enum.TryParse(type.TrimEnd("sS".ToCharArray()), out dbObject);
                    }

                    // try replacing outer 'ies' with 'y'
                    if (!success && type.EndsWith("ies", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Keeps all but the last three characters and adds "y", e.g. "Assemblies"
                        // is tried as "Assembly".
                        success = Enum.TryParse(type.Left(type.Length - 3) + "y", out dbObject);
                    }

                    if (success)
                    {
                        objectTypes.Add(dbObject);
                    }
                }
            }
            // Duplicates are kept, so "Table,Tables" yields two Table entries.
            return objectTypes.Count == 0 ? defaultObjectTypes : objectTypes.ToArray();
        }
    }
}
