using System;

namespace RenbeDor.Entities
{
    /// <summary>
    /// A database object as stored in the project settings lists: the object type and its
    /// qualified name joined by SQL_OBJECT_TOKEN_SEPERATOR, e.g. "Table`[dbo].[Orders]".
    /// </summary>
    public class DatabaseObjectRef
    {
        public const string SQL_OBJECT_TOKEN_SEPERATOR = "`";

        public DatabaseObjectRef(string sqlObjectString)
        {
            var s = (sqlObjectString ?? "").Trim();
            var index = s.IndexOf(SQL_OBJECT_TOKEN_SEPERATOR, StringComparison.Ordinal);
            if (index <= 0 || index == s.Length - 1)
            {
                throw new FormatException("Invalid database object reference: " + sqlObjectString);
            }
            SqlObjectType = s.Substring(0, index);
            SqlObjectQualifiedName = s.Substring(index + 1);
        }

        public DatabaseObjectRef(string sqlObjectType, string sqlQualifiedObjectName)
        {
            SqlObjectType = sqlObjectType;
            SqlObjectQualifiedName = sqlQualifiedObjectName;
        }

        public string SqlObjectType { get; }

        public string SqlObjectQualifiedName { get; }

        public string SqlObjectString => SqlObjectType + SQL_OBJECT_TOKEN_SEPERATOR + SqlObjectQualifiedName;
    }
}
