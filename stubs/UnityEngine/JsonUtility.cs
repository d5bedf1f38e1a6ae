// Stand-in for UnityEngine's JsonUtility (the Unity engine is not here): plain C#, headless.
// Hands on to System.Text.Json with Unity's field rules: public fields and [SerializeField] fields, no properties.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {
	public static class JsonUtility {
		static readonly JsonSerializerOptions options = MakeOptions(false);
		static readonly JsonSerializerOptions pretty = MakeOptions(true);

		static JsonSerializerOptions MakeOptions(bool indented) {
			var resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(UnityFields);
			return new JsonSerializerOptions {
				IncludeFields = true,
				WriteIndented = indented,
				NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
				TypeInfoResolver = resolver,
			};
		}

		static void UnityFields(JsonTypeInfo info) {
			if (info.Kind != JsonTypeInfoKind.Object) return;
			Type type = info.Type;
			info.Properties.Clear();
			if (type.IsClass && type.GetConstructor(Type.EmptyTypes) == null)
				info.CreateObject = () => Serialized.New(type);
			else if (type.IsClass)
				info.CreateObject = () => Activator.CreateInstance(type, true);
			foreach (var f in Serialized.Fields(type)) {
				var field = f;
				JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
				p.Get = o => field.GetValue(o);
				p.Set = (o, v) => field.SetValue(o, v);
				info.Properties.Add(p);
			}
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
		}
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			// A top-level JSON array or primitive is read here by System.Text.Json, while Unity's
			// JsonUtility accepts only a JSON object at the top level.
			return JsonSerializer.Deserialize(json, type, options);
		}
	}
}
