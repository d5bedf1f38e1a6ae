// Stand-in for UnityEngine's Resources (the Unity engine is not here): plain C#, headless.
// Assets are JSON files under Resources/ beside the program: "<path>.json" (see AssetReader.cs); one instance per path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type) {
			Object asset = Match(LoadAsset(path), type);
			// Art (clips, materials, sprites, textures) has no file: a blank placeholder named by its path.
			if (asset == null && (type == typeof(AudioClip) || type == typeof(Material) || typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite))) {
				// For these art types a missing file gives a placeholder in this stub, unlike
				// Unity, whose Resources.Load returns null when nothing is found at the path.
				return AssetReader.Placeholder(type, Normalize(path));
			}
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object {
			Object[] all = LoadAll(path, typeof(T));
			var result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type) {
			var list = new List<Object>();
			string dir = Path.Combine(Root, Normalize(path));
			if (!Directory.Exists(dir)) return list.ToArray();
			var files = new List<string>(Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string file in files) {
				string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
				Object asset = Match(LoadAsset(rel.Substring(0, rel.Length - 5)), type);
				if (asset != null) list.Add(asset);
			}
			return list.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type) {
			// The load runs at once and the request is already done when returned, unlike Unity,
			// where a ResourceRequest may finish in a later frame.
			return new ResourceRequest { asset = Load(path, type), isDone = true };
		}

		static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

		static Object Match(Object asset, Type type) {
			if (asset == null) return null;
			if (type.IsInstanceOfType(asset)) return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		internal static bool Exists(string path) { return File.Exists(Path.Combine(Root, Normalize(path) + ".json")); }

		internal static Object LoadAsset(string path) {
			string key = Normalize(path);
			if (cache.TryGetValue(key, out Object cached)) return cached;
			string file = Path.Combine(Root, key + ".json");
			if (!File.Exists(file)) return null;
			return AssetReader.Read(file, key, o => cache[key] = o);
		}

		internal static void ClearCache() {
			cache.Clear();
			AssetReader.ClearPlaceholders();
		}
	}
}
