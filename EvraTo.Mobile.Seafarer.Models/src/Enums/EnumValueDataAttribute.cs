using System;

namespace EvraTo.Mobile.Seafarer.Models.Enums
{
    /// <summary>
    /// Provides the ability to apply additional data to an enum type
    /// </summary>
    public class EnumValueDataAttribute : System.Attribute
    {
        /// <summary>
        /// Both values are free text. Nothing ties them to the enum's numeric value, so update them
        /// together when editing.
        /// </summary>
        private string _name;
        private string _keyValue;

        /// <summary>
        /// Display name for the enumeration
        /// </summary>
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// Represents the  value of the enumeration
        /// </summary>
        public string KeyValue { get => _keyValue; set => _keyValue = value; }
    }
}
