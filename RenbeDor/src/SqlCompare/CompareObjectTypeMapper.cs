/*
 * Translates an object type name into the name the comparison layer expects. Four names are
 * renamed, for example UserDefinedFunction to Function, and any other value, null included, is
 * returned unchanged.
 */
namespace RenbeDor.SqlCompare
{
    public static class CompareObjectTypeMapper
    {
        internal static string MapObjectTypeToCompareType(string unparsedObjectType)
        {
            switch(unparsedObjectType)
            {
                case "DatabaseDdlTrigger":
                    return "DdlTrigger";
                case "UserDefinedDataType":
                    return "UserDefinedType";
                case "UserDefinedFunction":
                    return "Function";
                case "RemoteServiceBinding":
                    return "ServiceBinding";
                default:
                    return unparsedObjectType;
            }
        }
    }
}
