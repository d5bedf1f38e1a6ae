/*
 * Draws a crop grid as one child mesh per x index and rebuilds only the rows flagged dirty.
 * SetCrop must run first: it creates the child objects, which share this object's material, and
 * hands the grid to the fog renderer. After that, Update rebuilds whenever the grid's dirty flag
 * is set. Each visible tile copies a cached prefab mesh into a shared buffer, offset to its grid
 * cell and tinted with a colour that encodes the tile's state.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter),typeof(MeshRenderer))]
public class CropRendererCombined : MonoBehaviour {
	private CropGrid crop;
	
	private CropMaterial cropMaterial;

	[SerializeField]
	FogTileRenderer fogTileRenderer;
	
	private MeshBuffer meshBuffer = new MeshBuffer();

    List<GameObject> cropRows = new List<GameObject>();

	private void Awake() {
		cropMaterial = GetComponent<CropMaterial>();
	}

	public void SetCrop(CropGrid crop) {
		this.crop = crop;

        for (int i = 0; i < crop.Width; i++)
        {
            GameObject row = new GameObject("Row "+i);
            row.transform.SetParent(transform);
            row.transform.localPosition = Vector3.zero;
            MeshFilter filter = row.AddComponent<MeshFilter>();
            filter.mesh = new Mesh();
            filter.mesh.MarkDynamic();
            MeshRenderer renderer = row.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = GetComponent<MeshRenderer>().sharedMaterial;
            cropRows.Add(row);
        }
		
		fogTileRenderer.SetCrop(crop);
	}
	
	public void RebuildMesh() {

		for (int x = 0; x < crop.Width; x++) {
            if (!crop.IsRowDirty(x)) continue;

            // The flag is cleared here and the matching fog row is rebuilt with it, so both stay
            // in step.
            crop.SetRowDirty(x, false);

            fogTileRenderer.RebuildRow(x);

            Mesh mesh = cropRows[x].GetComponent<MeshFilter>().mesh;
            mesh.Clear();

		    // One buffer is reused for every row, so it must be reset before this row's tiles are
		    // appended.
		    meshBuffer.Reset();
			for (int y = 0; y < crop.Height; y++) {
				CropTile tile = crop.GridTiles[x, y];

				if (tile.TileInfo != null) {
					// Check if the tile should be rendered
					if (tile.GrowthStage == - 1 && !tile.IsMonitored) {
						// There's nothing to render here
						continue;
					}
					if (tile.IsRemoved) {
						// Not rendering this tile
						continue;
					}

					GameObject prefab;
					// Rogue sprouts use the stage-0 prefab whatever their growth stage.
					if (tile.TileType == CropTileType.RougeSprout) {
						prefab = tile.TileInfo.GetPrefab(0);
					} else {
						prefab = tile.TileInfo.GetPrefab(tile.GrowthStage);
					}
					if (prefab == null) {
						Debug.Log ("Prefab is null for stage: " + tile.GrowthStage);
						if (tile.TileInfo != null) {
							Debug.Log("TileInfo is : " + tile.TileInfo.name, tile.TileInfo);
						}
						continue;
					}

                    CachedMeshInfo cachedMesh = MeshDataCache.GetMesh(prefab);

					// The colour channels carry state rather than hue. Red is severity clamped to
					// 0..1, green is 1 when the tile is selected, and blue is 1 when monitored,
					// otherwise 0.5. For example, severity 1.4, unselected and monitored gives (1,
					// 0, 1).
					Color spriteColor = new Color(Mathf.Clamp01(tile.VisibleSeverity), tile.IsSelected ? 1 : 0, tile.IsMonitored ? 1 : 0.5f);

					meshBuffer.AddMeshColor(cachedMesh, new Vector3(x, 0, y), spriteColor);
				}
			}
			meshBuffer.Write(mesh);
		}
	}

	void Update () {
		if (crop == null) return;
		
		// Only rows marked dirty with IsRowDirty are rebuilt, even when the whole-grid flag is
		// set.
		if (crop.bIsDirty) {
			RebuildMesh();
			crop.bIsDirty = false;
		}
	}
}
