// Stand-in for UnityEngine's Material (the Unity engine is not here): plain C#, headless.
// A material holds named floats, colours and textures.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		[SerializeField] Dictionary<string, float> floats = new Dictionary<string, float>();
		[SerializeField] Dictionary<string, Color> colors = new Dictionary<string, Color>();
		[SerializeField] Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Material source) {
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		internal Material() { name = ""; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0, 0, 0, 0); }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
		/// <summary>
		/// This is true only for names already set on this material, while Unity's HasProperty asks
		/// the shader, so a shader property that was never set reads false here.
		/// </summary>
		public bool HasProperty(string name) { return floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name); }

		internal override Object CloneObject() { return new Material(this); }
	}
}
