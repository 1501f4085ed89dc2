using System;
using System.ComponentModel;
using System.Linq;

namespace RenbeDor.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The [Description] text of an enum member, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault();
            return attribute != null ? attribute.Description : value.ToString();
        }
    }
}
