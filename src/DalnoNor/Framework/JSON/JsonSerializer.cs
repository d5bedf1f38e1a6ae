/*
 * Turns an object into a SimpleJSON tree by reflection. Public instance fields become object
 * members. Anything implementing IList becomes a JSON array, and every value goes through
 * CreateDataNode by type. Strings, bools, ints and floats become JSON data; other classes recurse;
 * enums are stored as ints and other primitives as text; non-primitive structs throw.
 */
using System;
using System.Collections;
using System.Reflection;

using SimpleJSON;

namespace DalnoNor.Framework.JSON
{
	public class JsonSerializer
	{
		public static JSONNode Serialize(object obj)
		{
			return	CreateObjectNode(obj);
		}

		private static JSONClass CreateObjectNode(object obj)
		{
			JSONClass	classNode = new JSONClass();

			Type		type = obj.GetType();
			
			// Only public instance fields are written; properties and non-public fields are
			// skipped.
			FieldInfo[]	fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

			foreach (FieldInfo field in fields)
			{
				object	fieldValue = field.GetValue(obj);

				classNode.Add(field.Name, CreateDataNode(fieldValue));
			}

			return	classNode;
		}

        private static JSONNode CreateDataNode(object value)
        {
            // Every value reached must be non-null, since GetType is called on it.
            Type    valueType = value.GetType();

            if (typeof(IList).IsAssignableFrom(value.GetType()))
            {
                return  CreateListNode(value as IList);
            }

            if (valueType.IsArray)
                throw   new Exception("Can not serialize raw array types");

            // String is a class, so this test has to come before the IsClass branch, or strings
            // would be written as field objects.
            if (valueType == typeof(string))
            {
                return new JSONData(value.ToString());
            }
            else if (valueType == typeof(bool))
            {
                return new JSONData((bool)value);
            }
            else if (valueType == typeof(int))
            {
                return new JSONData((int)value);
            }
            else if (valueType == typeof(float))
            {
                return new JSONData((float)value);
            }
            else if (valueType.IsClass == true)
            {
                return CreateObjectNode(value);
            }
            else if (valueType.IsEnum == true)
            {
                // This unboxing cast works only for enums whose underlying type is int.
                return new JSONData((int)value);
            }
            else if (valueType.IsValueType == true && valueType.IsPrimitive == false)
            {
                throw new Exception("Can not serialize struct types");
            }
            else if (valueType.IsPrimitive == true)
            {
                // Other primitives such as double or long are stored as their ToString text, not
                // as JSON numbers.
                return new JSONData(value.ToString());
            }
            else
            {
                throw new Exception("Unknown serialization method: " + value.GetType().FullName);
            }
        }

		/// <summary>
		/// Each element goes through CreateDataNode, so nested lists become nested arrays.
		/// </summary>
		public static JSONArray CreateListNode(IList listValue)
		{
			JSONArray	arrayNode = new JSONArray();

			for (int i = 0; i < listValue.Count; ++i)
			{
				arrayNode.Add(CreateDataNode(listValue[i]));
			}

			return	arrayNode;
		}
	}
}
