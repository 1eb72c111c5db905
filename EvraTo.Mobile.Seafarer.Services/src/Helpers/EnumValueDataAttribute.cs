/*
 * Custom attribute carrying two strings, Name and KeyValue, which stay null unless set where it is
 * applied.
 */
using System;

namespace EvraTo.Mobile.Seafarer.Services.Helpers
{
    /// <summary>
    /// With no AttributeUsage, it fits any target, once per element.
    /// </summary>
    public class EnumValueDataAttribute : System.Attribute
    {
        string _name;
        public string Name { get => _name; set => _name = value; }
        string _keyValue;
        public string KeyValue { get => _keyValue; set => _keyValue = value; }       
    }

}
