// Stand-in for UnityEngine's Mesh (the Unity engine is not here): plain C#, headless. Holds real mesh data.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Color[] cols = new Color[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];
		Bounds box;

		public Mesh() { name = ""; }

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } set { norms = (Vector3[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); RecalculateBounds(); } }
		public int vertexCount { get { return verts.Length; } }
		public Bounds bounds { get { return box; } set { box = value; } }

		public void SetVertices(List<Vector3> v) { vertices = v.ToArray(); }
		public void SetNormals(List<Vector3> n) { norms = n.ToArray(); }
		public void SetColors(List<Color> c) { cols = c.ToArray(); }
		/// <summary>
		/// Only channel 0 is stored and any other channel is dropped, while Unity keeps a separate
		/// set of UVs for each channel.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uvs = u.ToArray(); }
		/// <summary>
		/// The submesh index is ignored and the list replaces every triangle of the mesh, while
		/// Unity sets only the given submesh.
		/// </summary>
		public void SetTriangles(List<int> t, int submesh) { triangles = t.ToArray(); }

		public void MarkDynamic() { }

		public void Clear() {
			verts = new Vector3[0]; norms = new Vector3[0]; cols = new Color[0]; uvs = new Vector2[0]; tris = new int[0];
			box = new Bounds();
		}

		public void RecalculateBounds() {
			if (verts.Length == 0) { box = new Bounds(); return; }
			Vector3 lo = verts[0], hi = verts[0];
			foreach (Vector3 v in verts) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			box = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		// Area-weighted face normals summed per vertex.
		public void RecalculateNormals() {
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3) {
				int a = tris[i], b = tris[i + 1], c = tris[i + 2];
				Vector3 face = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}

		internal override Object CloneObject() {
			var m = new Mesh { verts = verts, norms = norms, cols = cols, uvs = uvs, tris = tris, box = box };
			m.name = name;
			return m;
		}

		// Built-in shapes named by asset fields: "Quad" (1x1 in the XY plane, facing -Z) and "Cube" (1x1x1).
		internal static Mesh Primitive(string shape) {
			var m = new Mesh();
			m.name = shape;
			if (shape == "Quad") {
				m.verts = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
				m.uvs = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
				m.tris = new[] { 0, 3, 1, 3, 0, 2 };
			} else if (shape == "Cube") {
				var v = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
				Vector3[] axes = { Vector3.right, -Vector3.right, Vector3.up, Vector3.down, Vector3.forward, -Vector3.forward };
				foreach (Vector3 n in axes) {
					Vector3 a = Mathf.Abs(n.y) > 0.5f ? Vector3.forward : Vector3.up;
					Vector3 b = Vector3.Cross(n, a);
					int s = v.Count;
					v.Add((n - a - b) * 0.5f); v.Add((n - a + b) * 0.5f); v.Add((n + a + b) * 0.5f); v.Add((n + a - b) * 0.5f);
					u.Add(new Vector2(0, 0)); u.Add(new Vector2(1, 0)); u.Add(new Vector2(1, 1)); u.Add(new Vector2(0, 1));
					t.AddRange(new[] { s, s + 2, s + 1, s, s + 3, s + 2 });
				}
				m.verts = v.ToArray(); m.uvs = u.ToArray(); m.tris = t.ToArray();
			} else {
				return m;
			}
			m.RecalculateNormals();
			m.RecalculateBounds();
			return m;
		}
	}
}
