using System.Text.RegularExpressions;

namespace RenbeDor.Entities
{
    /// <summary>
    /// An object type with a pattern matched against qualified object names of that type.
    /// </summary>
    public class DatabaseObjectRegexItem
    {
        public DatabaseObjectRegexItem(string sqlObjectType, Regex sqlObjectRegEx)
        {
            SqlObjectType = sqlObjectType;
            SqlObjectRegEx = sqlObjectRegEx;
        }

        public string SqlObjectType { get; }

        public Regex SqlObjectRegEx { get; }
    }
}
