/*
 * Draws a dynamic mesh that marks the selected tiles of a CropGrid. SetCrop sizes an EdgeMap to
 * the grid and fills it. UpdateTile refreshes the edge flags between a tile and its four
 * neighbours and marks the mesh dirty. Update then rebuilds at most once per frame, emitting one
 * flat quad slightly above each selected tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutlineMeshRenderer : MonoBehaviour
{
	[SerializeField]
	private float outlineHeight = 1.0f;
	/// <summary>
	/// Changing the height marks the mesh dirty, so the next Update rebuilds it.
	/// </summary>
	public float OutlineHeight {
		get {
			return outlineHeight;
		}
		set {
			outlineHeight = value;
			MakeDirty ();
		}
	}

	// hierarchy/refs
	CropGrid crop;
	MeshFilter meshFilter;
	Mesh mesh;

	int index;
	/// <summary>
	/// Vertex offset for the next quad's triangle indices; it grows by 4 for each quad.
	/// </summary>
	int triangleIndex;	

	List<Vector3> vertices = new List<Vector3>();
	List<Vector3> normals = new List<Vector3>();
	List<Vector2> uvs = new List<Vector2>();
	List<Color> colors = new List<Color>();
	List<int> triangles = new List<int>();

	bool bDirty;

	EdgeMap edgeMap;

	void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
		// This component owns its own mesh; MarkDynamic tells Unity the mesh is rewritten often.
		mesh = new Mesh();
		mesh.MarkDynamic();

		meshFilter.mesh = mesh;
	}

	/// <summary>
	/// Many UpdateTile calls within one frame cost one rebuild here.
	/// </summary>
	void Update()
	{
		if (bDirty)
			RebuildMesh();
	}

	public void MakeDirty()
	{
		bDirty = true;
	}

	public void SetCrop(CropGrid crop)
	{
		this.crop = crop;

		// SetCrop must run before UpdateTile or a rebuild, since both read crop and edgeMap.
		edgeMap = new EdgeMap(crop.Width, crop.Height);
		RebuildEdgeMap();
	}

	void RebuildEdgeMap()
	{
		edgeMap.ClearAll();
		for (int x = 0; x < crop.Width; ++x)
			for (int y = 0; y < crop.Height; ++y)
				UpdateTile(new Vector2i(x, y));
	}

	/// <summary>
	/// UpdateTile casts its neighbour loop index to Direction2D, so Vector2i.Dirs4 must list its
	/// offsets in Direction2D order.
	/// </summary>
	Edges GetEdgeFromDir(Direction2D dir)
	{
		switch (dir) {
		case Direction2D.Up:
			return Edges.Up;
		case Direction2D.Right:
			return Edges.Right;
		case Direction2D.Down:
			return Edges.Down;
		case Direction2D.Left:
			return Edges.Left;
		}
		return Edges.None;
	}

	/// <summary>
	/// Gives the same border as seen from the neighbouring tile.
	/// </summary>
	Edges GetOppEdge(Edges edge)
	{
		switch (edge) {
			case Edges.Down:
				return Edges.Up;
			case Edges.Up:
				return Edges.Down;
			case Edges.Left:
				return Edges.Right;
			case Edges.Right:
				return Edges.Left;
		}
		return Edges.None;
	}

	/// <summary>
	/// For each neighbour inside the grid, an edge is kept only on the selected side of a
	/// selected/unselected border and is cleared on both sides otherwise. Example: if this tile is
	/// selected and its right neighbour is not, this tile gets Right and the neighbour loses Left.
	/// For sides that face out of the grid, this tile's edge is left unchanged.
	/// </summary>
	public void UpdateTile(Vector2i pos )
	{
		bool bSelected = crop.GridTiles [pos.x, pos.y].IsSelected;
		for (int i = 0; i < 4; ++i) {
			Vector2i dirOffset = Vector2i.Dirs4 [i];
			Vector2i dirPos = pos + dirOffset;
			if (!crop.IsInGrid (dirPos))
				continue;
			
			bool bDirSelected = crop.GridTiles [dirPos.x, dirPos.y].IsSelected;
			if (bSelected && bDirSelected) {
				edgeMap.ClearEdge (pos, GetEdgeFromDir ((Direction2D)i));
				edgeMap.ClearEdge (dirPos, GetOppEdge (GetEdgeFromDir ((Direction2D)i)));
			} else if (bSelected && !bDirSelected) {
				edgeMap.SetEdge (pos, GetEdgeFromDir ((Direction2D)i));
				edgeMap.ClearEdge (dirPos, GetOppEdge (GetEdgeFromDir ((Direction2D)i)));
			} else if(!bSelected && bDirSelected) {
				edgeMap.ClearEdge (pos, GetEdgeFromDir ((Direction2D)i));
				edgeMap.SetEdge (dirPos, GetOppEdge (GetEdgeFromDir ((Direction2D)i))); 
			} else {
				edgeMap.ClearEdge (pos, GetEdgeFromDir ((Direction2D)i));
				edgeMap.ClearEdge (dirPos, GetOppEdge (GetEdgeFromDir ((Direction2D)i)));				
			}
		}

		MakeDirty ();
	}

	void RebuildMesh()
	{
		triangleIndex = 0;
		index = 0;

		vertices.Clear();
		colors.Clear();
		triangles.Clear();
		normals.Clear();
		uvs.Clear();
		
		for (int i = 0; i < edgeMap.Width; i++) {
			for (int j = 0; j < edgeMap.Height; j++) {
				Vector2i pos = new Vector2i(i, j);

				// The edge map has the crop's size, so the same indices are valid in GridTiles.
				if( crop.GridTiles[pos.x, pos.y].IsSelected )
					AddQuad(pos, Direction2D.Right, true);
			}
		}

		// Clearing first drops the old triangles, so setting a shorter vertex list cannot leave
		// indices that point past its end.
		mesh.Clear();
		mesh.SetVertices(vertices);
		mesh.SetColors(colors);
		mesh.SetUVs(0, uvs);
		mesh.SetNormals(normals);
		mesh.SetTriangles(triangles, 0);

		bDirty = false;
	}

	void AddQuad(Vector2i tilePos, Direction2D dir, bool top=false)
	{
		Vector3 pos = tilePos.ToVec3_XZ(0);
		// Top quads face straight up; side quads face toward their neighbour's direction.
		Vector3 up = top ? Vector3.up : Vector2i.Dirs4 [(int)dir].ToVec3_XZ (0);

		if (top) {
			// The top quad starts half a unit back on x and z and 0.1 up, then spans one unit on x
			// and z from the tile position.
			pos += new Vector3 (-0.5f, 0.1f, -0.5f);
			vertices.Add (pos);
			vertices.Add (pos + Vector3.right);
			vertices.Add (pos + Vector3.right + Vector3.forward);
			vertices.Add (pos + Vector3.forward);
			// Color.white times 0.5 halves alpha as well as RGB, giving (0.5, 0.5, 0.5, 0.5).
			colors.Add(Color.white *.5f);
			colors.Add(Color.white *.5f);
			colors.Add(Color.white *.5f);
			colors.Add(Color.white *.5f);
		} else {
			switch (dir) {
			case Direction2D.Up:
				pos += new Vector3 (-0.5f, 0.0f, -0.5f);
				vertices.Add (pos);
				vertices.Add (pos + Vector3.right);
				vertices.Add (pos + Vector3.right + Vector3.up * outlineHeight);
				vertices.Add (pos + Vector3.up * outlineHeight);
				// Side quads go from white at the base to black at outlineHeight.
				colors.Add(Color.white);
				colors.Add(Color.white);
				colors.Add(Color.black);
				colors.Add(Color.black);
				break;
			case Direction2D.Down:
				pos += new Vector3 (0.5f, 0.0f, 0.5f);
				vertices.Add (pos);
				vertices.Add (pos - Vector3.right);
				vertices.Add (pos - Vector3.right + Vector3.up * outlineHeight);
				vertices.Add (pos + Vector3.up * outlineHeight);
				colors.Add(Color.white);
				colors.Add(Color.white);
				colors.Add(Color.black);
				colors.Add(Color.black);
				break;
			case Direction2D.Left:
				pos += new Vector3 (-0.5f, 0.0f, 0.5f);			
				vertices.Add (pos);
				vertices.Add (pos - Vector3.forward);
				vertices.Add (pos - Vector3.forward + Vector3.up * outlineHeight);
				vertices.Add (pos + Vector3.up * outlineHeight);
				colors.Add(Color.white);
				colors.Add(Color.white);
				colors.Add(Color.black);
				colors.Add(Color.black);
				break;
			case Direction2D.Right:
				pos += new Vector3 (0.5f, 0.0f, -0.5f);	
				vertices.Add (pos);
				vertices.Add (pos + Vector3.forward);
				vertices.Add (pos + Vector3.forward + Vector3.up * outlineHeight);
				vertices.Add (pos + Vector3.up * outlineHeight);
				colors.Add(Color.white);
				colors.Add(Color.white);
				colors.Add(Color.black);
				colors.Add(Color.black);
				break;
			}
		}

		// Two triangles per quad, 0-2-1 and 2-0-3; the second quad uses 4,6,5 and 6,4,7.
		triangles.Add (triangleIndex + 0);
		triangles.Add (triangleIndex + 2);
		triangles.Add (triangleIndex + 1);
		triangles.Add (triangleIndex + 2);
		triangles.Add (triangleIndex + 0);
		triangles.Add (triangleIndex + 3);

		triangleIndex += 4;

		normals.Add (up);
		normals.Add (up);
		normals.Add (up);
		normals.Add (up);
		uvs.Add (new Vector2 (0,0));
		uvs.Add (new Vector2 (1,0));
		uvs.Add (new Vector2 (1,1));
		uvs.Add (new Vector2 (0,1));
	}
}
