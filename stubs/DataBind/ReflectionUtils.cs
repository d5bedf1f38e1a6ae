// Stand-in for Data Bind's ReflectionUtils (the Data Bind library is not here): plain C#, headless.
using System;
using System.Globalization;

namespace Slash.Unity.DataBind.Core.Utils
{
    public static class ReflectionUtils
    {
        public static bool IsEnum(Type type)
        {
            return type != null && type.IsEnum;
        }

        /// <summary>
        ///   Converts a bound value to the wanted type: null gives the default, a value of the type is kept,
        ///   strings come from ToString, enums parse from names or numbers, the rest goes through
        ///   Convert.ChangeType (invariant culture).
        /// </summary>
        internal static object ConvertValue(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            if (type.IsEnum)
            {
                return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
