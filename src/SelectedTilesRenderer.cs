/*
 * Builds a dynamic mesh of flat, coloured quads, one per crop tile, to mark selected tiles. Quads
 * accumulate across AddTiles calls, and each call uploads the whole buffer, so earlier tiles stay
 * drawn. ClearTiles empties the buffers and the mesh. Awake needs a MeshFilter on the same object
 * and must run before the other methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectedTilesRenderer : MonoBehaviour
{
	
	private MeshFilter meshFilter;
	private Mesh mesh;
	private int index = 0;
	private int triangleIndex = 0;
	private List<Vector3> vertices = new List<Vector3> ();
	private List<Vector2> uvs = new List<Vector2>();
	private List<Color> colors = new List<Color> ();
	private List<int> triangles = new List<int>();
	/// <summary>
	/// Unit square on the XZ plane centred on the origin, so each quad lies flat at its tile
	/// position.
	/// </summary>
	private Vector3[] quadPoints = new Vector3[]{ new Vector3 (-0.5f, 0, -0.5f), new Vector3 (0.5f, 0, -0.5f), new Vector3 (0.5f, 0, 0.5f), new Vector3 (-0.5f, 0, 0.5f)};
	private Vector2[] quadUVs = new Vector2[]{ new Vector2 (0, 0), new Vector2 (1, 0), new Vector2 (1, 1), new Vector2 (0, 1)};
	/// <summary>
	/// Two triangles, 0-2-1 and 2-0-3, cover the four corners; the order of the indices sets which
	/// face is front-facing.
	/// </summary>
	private int[] quadTriangleIndices = new int[]{ 0, 2, 1, 2, 0, 3};
	
	void Awake ()
	{
		meshFilter = GetComponent<MeshFilter>();
		mesh = new Mesh();
		// MarkDynamic tells Unity the mesh will be rewritten often, which fits the repeated
		// clear-and-add cycle.
		mesh.MarkDynamic();
		meshFilter.mesh = mesh;
	}

	public void ClearTiles ()
	{
		this.triangleIndex = 0;
		this.index = 0;
		this.vertices.Clear ();
		this.colors.Clear ();
		this.triangles.Clear ();
		this.uvs.Clear ();
		// Clearing the mesh as well as the lists drops quads already uploaded, not just the
		// pending buffers.
		this.mesh.Clear ();
	}

	public void AddTiles (List<CropTile> tiles, Color color, float yOffset = 0)
	{
		Quaternion rotation = Quaternion.identity;

		for (int i = 0; i < tiles.Count; i++)
		{
			// ToVec3_XZ receives yOffset, letting callers lift the highlight above the tiles.
			this.AddQuad (tiles [i].Position.ToVec3_XZ (yOffset), rotation, Vector3.one, color);
		}

		mesh.SetVertices (vertices);
		mesh.SetColors (colors);
		mesh.SetUVs (0, uvs);
		mesh.SetTriangles (triangles, 0);
		mesh.RecalculateNormals ();
	}
	
	private void AddQuad (Vector3 pos, Quaternion rot, Vector3 scale, Color color)
	{
		Matrix4x4 m = Matrix4x4.TRS(pos, rot, scale);
		for (int i = 0; i < 4; i++)
		{
			vertices.Add (m.MultiplyPoint3x4(quadPoints[i]));
			uvs.Add (quadUVs[i]);
			colors.Add (color);
		}
		for (int i = 0; i < 6; i++)
		{
			// triangleIndex is the first vertex of the current quad, so the second quad gets
			// indices 4, 6, 5, 6, 4, 7.
			triangles.Add (triangleIndex + quadTriangleIndices[i]);
		}
		triangleIndex += 4;
	}
}
