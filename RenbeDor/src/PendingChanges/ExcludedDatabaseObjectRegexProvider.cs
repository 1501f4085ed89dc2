using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using log4net;
using RenbeDor.Entities;

namespace RenbeDor.PendingChanges
{
    /// <summary>
    /// Static class to transform an Excluded List value string (via a <see cref="string"/> collection) 
    /// into a Excluded List Regex (via a <see cref="DatabaseObjectRegexItem"/> collection)
    /// </summary>
    public static class ExcludedDatabaseObjectRegexProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ExcludedDatabaseObjectRegexProvider));

        /// <summary>
        /// Takes a string collection which defines a type and value for an exclusion regex expression 
        /// and returns a collection of <see cref="DatabaseObjectRegexItem"/> objects. 
        /// </summary>
        /// <param name="objectList">A string collection with the Type=regex pair format</param>
        /// <returns>A typed regex collection for database objects</returns>
        public static List<DatabaseObjectRegexItem> GetRegexObjectListFromStringList(List<string> objectList)
        {
            var newRegexList = new List<DatabaseObjectRegexItem>();

            foreach (var item in objectList)
            {
                // The split is at the first '=', so the regex part may itself contain '='. For
                // example, "Table=\[dbo\]\.\[Log\]" gives type "Table" and regex
                // "\[dbo\]\.\[Log\]".
                var index = item.IndexOf('=');

                // An empty type ("=x"), an empty regex ("Table=") or a missing '=' drops the item
                // without logging it.
                if (index > 0 && index < (item.Length - 1))
                {
                    var type = item.Substring(0, index);
                    var regExString = item.Substring(index + 1, item.Length - index - 1);

                    // A pattern that fails to parse is logged and skipped, so the result can be
                    // shorter than the input.
                    try
                    {
                        newRegexList.Add(new DatabaseObjectRegexItem(type, new Regex(regExString, RegexOptions.IgnoreCase)));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(string.Format("Could not load ExcludedObjects regex string from project properties (item: {0}, objectType: {1}, regExString: {2})", item, type, regExString), ex);
                    }
                }
            }

            return newRegexList;
        }
    }
}
