// Stand-in for UnityEngine's MeshFilter (the Unity engine is not here): plain C#, headless.
namespace UnityEngine {
	public sealed class MeshFilter : Component {
		public Mesh sharedMesh;
		bool instanced;

		// The first read makes this filter's own copy of sharedMesh, as Unity does.
		public Mesh mesh {
			get {
				if (!instanced || sharedMesh == null) {
					Mesh copy = sharedMesh != null ? (Mesh)sharedMesh.CloneObject() : new Mesh();
					if (sharedMesh != null) copy.name = sharedMesh.name + " Instance";
					sharedMesh = copy;
					instanced = true;
				}
				return sharedMesh;
			}
			set {
				sharedMesh = value;
				instanced = true;
			}
		}
	}
}
