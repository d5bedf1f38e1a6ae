// Stand-in for UnityEngine's Renderer, MeshRenderer and SpriteRenderer (the Unity engine is not here): plain C#, headless.
namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		bool instanced;

		public Material sharedMaterial {
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set {
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		// The first read makes this renderer's own copies of its materials, as Unity does.
		public Material material {
			get { return materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterial = value; instanced = true; }
		}
		public Material[] materials {
			get {
				if (!instanced) {
					for (int i = 0; i < m_Materials.Length; i++)
						if (m_Materials[i] != null) {
							var copy = new Material(m_Materials[i]);
							copy.name = m_Materials[i].name + " (Instance)";
							m_Materials[i] = copy;
						}
					instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); instanced = true; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}
}
