// Stand-in for the Unity engine's asset loading (the Unity engine is not here): plain C#, headless.
// Reads the JSON asset format: {"$type":"<class>", "<serialized field>": value, ...}; prefabs are
// {"$type":"GameObject","name":..,"tag":..,"active":..,"position":..,"rotation":..,"scale":..,
//  "components":[{"$type":..,...}],"children":[...]} with "./Child/Grandchild" for in-prefab references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	internal static class AssetReader {
		static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();

		internal static Object Read(string file, string path, Action<Object> register) {
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })) {
				JsonElement e = doc.RootElement;
				string fileName = path.Substring(path.LastIndexOf('/') + 1);
				Type type = TypeOf(e, typeof(Object), path);
				if (type == null) return null;
				if (type == typeof(GameObject)) return ReadPrefab(e, fileName, register);
				return ReadObject(e, type, fileName, null, register);
			}
		}

		static Object ReadObject(JsonElement e, Type type, string name, GameObject prefabRoot, Action<Object> register) {
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) {
				Debug.LogError("Asset of type " + type.Name + " must be a GameObject prefab");
				return null;
			}
			Object obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateBare(type) : (Object)Serialized.New(type);
			obj.name = name;
			register?.Invoke(obj);
			Fill(obj, e, prefabRoot);
			Serialized.FillNulls(obj, 0);
			if (obj is ScriptableObject so) so.Enable();
			return obj;
		}

		// ---- prefabs ----
		static GameObject ReadPrefab(JsonElement e, string fileName, Action<Object> register) {
			var fills = new List<(object, JsonElement)>();
			GameObject root = BuildObject(e, fileName, fills);
			register?.Invoke(root);
			foreach (var (target, elem) in fills) {
				Fill(target, elem, root);
				Serialized.FillNulls(target, 0);
			}
			return root;
		}

		static GameObject BuildObject(JsonElement e, string defaultName, List<(object, JsonElement)> fills) {
			var go = new GameObject(Str(e, "name") ?? defaultName, true);
			if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("active", out JsonElement active)) go.activeSelfFlag = active.GetBoolean();
			Transform t = go.transform;
			if (e.TryGetProperty("position", out JsonElement p)) t.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
			if (e.TryGetProperty("rotation", out JsonElement r)) t.localRotation = (Quaternion)Convert(r, typeof(Quaternion), null);
			if (e.TryGetProperty("scale", out JsonElement s)) t.localScale = (Vector3)Convert(s, typeof(Vector3), null);
			var claimed = new HashSet<Component>();
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement ce in comps.EnumerateArray()) {
					Type ct = TypeOf(ce, typeof(Component), go.name);
					if (ct == null) continue;
					Component c = null;
					foreach (Component existing in go.components)
						if (existing.GetType() == ct && !claimed.Contains(existing)) { c = existing; break; }
					if (c == null) c = Lifecycle.AddComponent(go, ct, false);
					claimed.Add(c);
					fills.Add((c, ce));
				}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement che in children.EnumerateArray()) {
					GameObject child = BuildObject(che, "GameObject", fills);
					child.transform.SetParent(t, false);
				}
			return go;
		}

		// ---- fields ----
		static void Fill(object target, JsonElement e, GameObject prefabRoot) {
			Type type = target.GetType();
			foreach (JsonProperty prop in e.EnumerateObject()) {
				if (prop.Name == "$type") continue;
				FieldInfo f = FindField(type, prop.Name);
				if (f != null) {
					f.SetValue(target, Convert(prop.Value, f.FieldType, prefabRoot));
					continue;
				}
				if (prop.Name == "name" && target is Object named) {
					named.name = prop.Value.GetString();
					continue;
				}
				// Engine types (stand-ins) also take their public settable properties, e.g. Camera's or Image's.
				PropertyInfo pi = type.GetProperty(prop.Name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.CanWrite && pi.DeclaringType.Assembly == typeof(Object).Assembly) {
					pi.SetValue(target, Convert(prop.Value, pi.PropertyType, prefabRoot));
					continue;
				}
				Debug.LogWarning("Asset field '" + prop.Name + "' not found on " + type.Name);
			}
		}

		static FieldInfo FindField(Type type, string name) {
			foreach (FieldInfo f in Serialized.Fields(type)) {
				if (f.Name == name) return f;
				foreach (Serialization.FormerlySerializedAsAttribute old in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
					if (old.oldName == name) return f;
			}
			return null;
		}

		internal static object Convert(JsonElement v, Type t, GameObject prefabRoot) {
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
			if (t.IsEnum) {
				if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.GetInt64());
				return Enum.Parse(t, v.GetString());
			}
			if (t.IsPrimitive) {
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
				return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
			}
			if (t == typeof(Color)) return new Color(Num(v, "r", 0), Num(v, "g", 0), Num(v, "b", 0), Num(v, "a", 1));
			if (t == typeof(Color32)) return new Color32((byte)Num(v, "r", 0), (byte)Num(v, "g", 0), (byte)Num(v, "b", 0), (byte)Num(v, "a", 255));
			if (t == typeof(Quaternion) && !v.TryGetProperty("w", out _))
				return Quaternion.Euler(Num(v, "x", 0), Num(v, "y", 0), Num(v, "z", 0));
			if (t.IsArray) {
				var items = new List<JsonElement>(v.EnumerateArray());
				Array a = Array.CreateInstance(t.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], t.GetElementType(), prefabRoot), i);
				return a;
			}
			if (Serialized.IsList(t)) {
				var list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, t.GetGenericArguments()[0], prefabRoot));
				return list;
			}
			if (Serialized.IsDictionary(t)) {
				var dict = (IDictionary)Activator.CreateInstance(t);
				foreach (JsonProperty item in v.EnumerateObject()) dict[item.Name] = Convert(item.Value, t.GetGenericArguments()[1], prefabRoot);
				return dict;
			}
			if (typeof(Object).IsAssignableFrom(t)) return Reference(v, t, prefabRoot);
			Type actual = v.ValueKind == JsonValueKind.Object ? TypeOf(v, t, null) ?? t : t;
			object obj = Serialized.New(actual);
			Fill(obj, v, prefabRoot);
			if (!actual.IsValueType) Serialized.FillNulls(obj, 0);
			return obj;
		}

		static float Num(JsonElement v, string name, float fallback) {
			return v.TryGetProperty(name, out JsonElement n) ? (float)n.GetDouble() : fallback;
		}
		static string Str(JsonElement v, string name) {
			return v.TryGetProperty(name, out JsonElement s) && s.ValueKind == JsonValueKind.String ? s.GetString() : null;
		}

		static bool IsArt(Type t) {
			return t == typeof(Sprite) || typeof(Texture).IsAssignableFrom(t) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Mesh);
		}

		// A reference to another asset (its Resources path), a placeholder art asset (a name), an object of the
		// same prefab ("./", "./Child/Grandchild"), or an inline object.
		static Object Reference(JsonElement v, Type t, GameObject prefabRoot) {
			if (v.ValueKind == JsonValueKind.Object) {
				Type actual = TypeOf(v, t, null) ?? t;
				return ReadObject(v, actual, Str(v, "name") ?? "", prefabRoot, null);
			}
			string s = v.GetString();
			if (s == "." || s.StartsWith("./")) {
				if (prefabRoot == null) { Debug.LogWarning("'" + s + "' used outside a prefab"); return null; }
				Transform found = s.Length <= 2 ? prefabRoot.transform : prefabRoot.transform.Find(s.Substring(2));
				if (found == null) { Debug.LogWarning("'" + s + "' not found in prefab " + prefabRoot.name); return null; }
				return PickFrom(found.gameObject, t, s);
			}
			// Art with no asset file at that path becomes a blank placeholder that carries only
			// the name, one per type and path, where Unity would load the actual image, sound,
			// material or mesh.
			if (IsArt(t) && !Resources.Exists(s)) return Placeholder(t, s);
			Object asset = Resources.LoadAsset(s);
			if (asset == null) {
				if (t == typeof(AudioClip)) return Resources.Load(s, t);
				Debug.LogWarning("Asset '" + s + "' not found for a " + t.Name + " field");
				return null;
			}
			if (asset is GameObject go) return PickFrom(go, t, s);
			if (!t.IsInstanceOfType(asset)) { Debug.LogWarning("Asset '" + s + "' is not a " + t.Name); return null; }
			return asset;
		}

		static Object PickFrom(GameObject go, Type t, string path) {
			if (t.IsAssignableFrom(typeof(GameObject))) return go;
			if (typeof(Component).IsAssignableFrom(t)) {
				Component c = go.GetComponent(t);
				if (c == null) Debug.LogWarning("'" + path + "' has no " + t.Name);
				return c;
			}
			Debug.LogWarning("'" + path + "' is a GameObject, not a " + t.Name);
			return null;
		}

		// Blank art asset with a name; "Quad" and "Cube" meshes are real shapes. One per type and name.
		internal static Object Placeholder(Type t, string path) {
			if (placeholders.TryGetValue((t, path), out Object o)) return o;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (t == typeof(Mesh)) o = Mesh.Primitive(name);
			else if (t == typeof(Texture)) o = new Texture2D();
			else o = (Object)Serialized.New(t);
			o.name = name;
			return placeholders[(t, path)] = o;
		}

		internal static void ClearPlaceholders() { placeholders.Clear(); }

		// ---- "$type" names ----
		static Dictionary<string, Type> types;

		static Type TypeOf(JsonElement e, Type expected, string where) {
			string name = Str(e, "$type");
			if (name == null) {
				if (where != null) Debug.LogError("Missing \"$type\" in " + where);
				return null;
			}
			Type t = FindType(name);
			if (t == null || !expected.IsAssignableFrom(t)) {
				Debug.LogError("Unknown or unexpected \"$type\" '" + name + "'" + (where != null ? " in " + where : ""));
				return null;
			}
			return t;
		}

		internal static Type FindType(string name) {
			if (types == null || !types.ContainsKey(name)) BuildTypes();
			return types.TryGetValue(name, out Type t) ? t : null;
		}

		static bool IsLibrary(string n) {
			return n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n.StartsWith("testhost")
				|| n.StartsWith("NuGet") || n == "netstandard" || n == "mscorlib" || n.StartsWith("Newtonsoft");
		}

		static void BuildTypes() {
			var loaded = new HashSet<string>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) loaded.Add(a.GetName().Name);
			foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll")) {
				try {
					string n = AssemblyName.GetAssemblyName(dll).Name;
					if (!loaded.Contains(n) && !IsLibrary(n)) { Assembly.LoadFrom(dll); loaded.Add(n); }
				} catch (Exception) { }
			}
			types = new Dictionary<string, Type>();
			var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			// The game's own types win over stand-ins of the same simple name.
			assemblies.Sort((a, b) => (a == typeof(Object).Assembly).CompareTo(b == typeof(Object).Assembly));
			foreach (Assembly a in assemblies) {
				if (a.IsDynamic || IsLibrary(a.GetName().Name)) continue;
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException ex) { all = ex.Types; }
				foreach (Type t in all) {
					if (t == null || t.IsGenericTypeDefinition) continue;
					if (!typeof(Object).IsAssignableFrom(t) && !Serialized.IsPlainSerializable(t)) continue;
					if (t.FullName != null && !types.ContainsKey(t.FullName)) types[t.FullName] = t;
					if (!types.ContainsKey(t.Name)) types[t.Name] = t;
				}
			}
		}
	}
}
