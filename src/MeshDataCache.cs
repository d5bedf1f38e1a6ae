/*
 * Keeps, per prefab GameObject, the mesh arrays read from its MeshFilter's shared mesh, so later
 * requests for the same prefab reuse them. CachedMeshInfo is what MeshBuffer reads when merging
 * meshes.
 */
using System.Collections.Generic;
using UnityEngine;

public class CachedMeshInfo
{
	public Vector3[] vertices;
	public Color[] colors;
	public Vector2[] uvs;
	public int[] triangles;
	public Vector3[] normals;
	public int vertexCount;

	public CachedMeshInfo(Mesh mesh)
	{
		vertexCount = mesh.vertexCount;
		vertices = mesh.vertices;
		colors = mesh.colors;
		uvs = mesh.uv;
		triangles = mesh.triangles;
		normals = mesh.normals;
	}
}

public class MeshDataCache
{
	/// <summary>
	/// Static, so every caller shares one cache; the shown code never removes entries.
	/// </summary>
	static Dictionary<GameObject,CachedMeshInfo> meshLookup = new Dictionary<GameObject,CachedMeshInfo>();

	public MeshDataCache()
	{
	}

	public static CachedMeshInfo GetMesh(GameObject prefab)
	{
		if (meshLookup.ContainsKey(prefab))
			return meshLookup[prefab];
		// On the first request the prefab must have a MeshFilter with a shared mesh.
		CachedMeshInfo info = new CachedMeshInfo(prefab.GetComponent<MeshFilter>().sharedMesh);
		meshLookup.Add(prefab, info);
		return info;
	}
}
