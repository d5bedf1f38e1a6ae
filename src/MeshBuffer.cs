/*
 * Merges many cached meshes into one set of vertex, normal, UV, colour and triangle lists, then
 * copies them into a Unity Mesh. Callers Reset, then call AddMesh or AddMeshColor once per placed
 * copy, then Write. Each add appends the source vertices, either moved or fully transformed, and
 * shifts the source triangle indices by the number of vertices already stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshBuffer
{
	/// <summary>
	/// Number of vertices appended since the last Reset; it is added to every incoming triangle
	/// index.
	/// </summary>
	int index;
	int triangleIndex;
	
	List<Vector3> vertices = new List<Vector3>();
	List<Vector3> normals = new List<Vector3>();
	List<Color> colors = new List<Color>();
	List<Vector2> uvs = new List<Vector2>();
	List<int> triangles = new List<int>();

	public MeshBuffer()
	{
	}

	/// <summary>
	/// Both counters must go back to zero with the lists, or the next mesh's triangle indices would
	/// point past the new vertex list.
	/// </summary>
	public void Reset()
	{
		index = 0;
		triangleIndex = 0;

		vertices.Clear();
		colors.Clear();
		triangles.Clear();
		normals.Clear();
		uvs.Clear();
	}

	public void Write(Mesh mesh)
	{
		mesh.SetVertices(vertices);
		mesh.SetColors(colors);
		mesh.SetUVs(0, uvs);
		mesh.SetNormals(normals);
		mesh.SetTriangles(triangles, 0);
	}

	public void AddMesh(CachedMeshInfo data, Vector3 position)
	{
		// A source mesh without vertex colours gets white on each vertex, so the colour list stays
		// as long as the vertex list.
		bool bHasColors = data.colors.Length > 0;

		for (int i = 0; i < data.vertexCount; i++) {
			vertices.Add(data.vertices[i] + position);
			normals.Add(data.normals[i]);
			uvs.Add(data.uvs[i]);
			if (bHasColors)
				colors.Add(data.colors[i]);
			else
				colors.Add(Color.white);
		}
		
		for (int i = 0; i < data.triangles.Length; i++) {
			// Example: after one 4-vertex mesh, index is 4, so a second mesh's triangle 0,1,2 is
			// stored as 4,5,6.
			triangles.Add(index + data.triangles[i]);
		}

		index += data.vertexCount;
		triangleIndex += data.triangles.Length;
	}

	public void AddMesh(CachedMeshInfo data, Vector3 position, Quaternion rotation, float scale)
	{
		// Rotation and uniform scale are applied to the positions only; normals are copied as they
		// are in the source.
		Matrix4x4 trs = Matrix4x4.TRS(position, rotation, new Vector3(scale,scale,scale));
		bool bHasColors = data.colors.Length > 0;

		for (int i = 0; i < data.vertexCount; i++) {
			vertices.Add(trs.MultiplyPoint3x4(data.vertices[i]));
			normals.Add(data.normals[i]);
			uvs.Add(data.uvs[i]);
			if (bHasColors)
				colors.Add(data.colors[i]);
			else
				colors.Add(Color.white);
		}
		
		for (int i = 0; i < data.triangles.Length; i++) {
			triangles.Add(index + data.triangles[i]);
		}
		
		index += data.vertexCount;
		triangleIndex += data.triangles.Length;
	}

	/// <summary>
	/// Works like the position-only AddMesh, but every vertex takes the given colour instead of the
	/// source colours.
	/// </summary>
	public void AddMeshColor(CachedMeshInfo data, Vector3 position, Color color)
	{
		for (int i = 0; i < data.vertexCount; i++) {
			vertices.Add(data.vertices[i] + position);
			normals.Add(data.normals[i]);
			uvs.Add(data.uvs[i]);
			colors.Add(color);
		}
		
		for (int i = 0; i < data.triangles.Length; i++) {
			triangles.Add(index + data.triangles[i]);
		}
		
		index += data.vertexCount;
		triangleIndex += data.triangles.Length;
	}
}
