/*
 * Draws fog over the crop tiles that are not monitored, using one dynamic mesh per grid column.
 * SetCrop must run first to create the column objects with the shared fog material. RebuildRow
 * then refills one column's mesh from the prefab mesh cached in Awake, through a single MeshBuffer
 * that every rebuild shares.
 */
using UnityEngine;
using System.Collections.Generic;

public class FogTileRenderer : MonoBehaviour
{
    [SerializeField]
    private GameObject fogTilePrefab;

    private CropGrid crop;

    [SerializeField]
    private Material fogMaterial;

    private CachedMeshInfo fogMesh;
    private MeshBuffer meshBuffer = new MeshBuffer();

    /// <summary>
    /// Scale passed to MeshBuffer for every fog tile placed.
    /// </summary>
    [SerializeField] private float fogTileScale = 1.45f;

    private List<GameObject> cropRows = new List<GameObject>();

    void Awake()
    {
        this.fogMesh = MeshDataCache.GetMesh(this.fogTilePrefab);
    }

    public void SetCrop(CropGrid crop)
    {
        this.crop = crop;
        for (int x = 0; x < crop.Width; x++) {
            var rowObj = new GameObject("Row " + x);
            rowObj.transform.SetParent(transform);
            rowObj.transform.localPosition = Vector3.zero;
            var meshFilter = rowObj.AddComponent<MeshFilter>();
            meshFilter.mesh = new Mesh();
            meshFilter.mesh.MarkDynamic();
            var meshRenderer = rowObj.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = fogMaterial;
            cropRows.Add(rowObj);
        }
    }

    /// <summary>
    /// x must lie between 0 and Width-1. Each unmonitored tile in column x adds one fog mesh at
    /// grid position (x, 0, y), in the space of a row object that sits at this object's origin. For
    /// example, a column 4 tiles high with tile 2 monitored gets three fog tiles.
    /// </summary>
    public void RebuildRow(int x)
    {
        var rowMesh = cropRows[x].GetComponent<MeshFilter>().mesh;
        rowMesh.Clear();

        this.meshBuffer.Reset();
        for (int y = 0; y < crop.Height; y++)
        {
            var cropTile = crop.GridTiles[x, y];
            if (cropTile.IsMonitored)
            {
                continue;
            }

            this.meshBuffer.AddMesh(this.fogMesh, new Vector3(x, 0, y), this.fogTilePrefab.transform.rotation, this.fogTileScale);
        }

        this.meshBuffer.Write(rowMesh);
    }
}
