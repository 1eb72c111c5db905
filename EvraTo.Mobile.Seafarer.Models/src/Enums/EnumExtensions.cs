using System;
using System.Linq;
using System.Reflection;

namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    /// <summary>
    /// Reads the EnumValueData attribute (display name and key value) of an enum member.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute of the member, or null when the value is no named member or has none.
        /// </summary>
        public static EnumValueDataAttribute GetEnumAttribute(this Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttributes<EnumValueDataAttribute>(false).FirstOrDefault();
        }
    }
}
