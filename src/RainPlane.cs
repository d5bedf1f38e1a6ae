/*
 * Draws rain as a mesh of crossed, tilted planes with its own copy of the rain material. At Awake
 * it clones the material and builds the mesh. SetRain then changes the clone's alpha clip and
 * color, so other objects that use the shared material are not affected. Both the clone and the
 * mesh are destroyed with the component.
 */
using UnityEngine;

public class RainPlane : MonoBehaviour
{
    private Material materialClone;
    private Mesh mesh;

    public Bounds Bounds;
    public Material RainMaterial;
    public GameObject PlaneMesh;

    public Color ColorMin = Color.white;
    public Color ColorMax = Color.white;

    /// <summary>
    /// Amount 0 in SetRain uses MinAlphaClip and amount 1 uses MaxAlphaClip.
    /// </summary>
    public float MinAlphaClip = 1f;
    public float MaxAlphaClip = 10f;

    void Awake()
    {
        materialClone = GameObject.Instantiate(RainMaterial);
        GenerateMesh();
    }

    void OnDestroy()
    {
        DestroyImmediate(materialClone);
        DestroyImmediate(mesh);
    }

    void GenerateMesh()
    {
        var meshFilter = gameObject.GetComponent<MeshFilter>();

        var meshRenderer = gameObject.GetComponent<MeshRenderer>();
        meshRenderer.material = materialClone;

        mesh = new Mesh();

        CachedMeshInfo planeMesh = MeshDataCache.GetMesh(PlaneMesh);

        const float size = 5f;

        MeshBuffer buffer = new MeshBuffer();

        // Nine planes of size 5 are laid out over a length of 45. Offsets are i*5 - 22.5, from
        // -22.5 to 17.5. The first row runs along Y and the second along X, rolled 90 degrees.
        float len = 45;
        for (int i = 0; i < 9; i++)
        {
            // The integer overload of Random.Range gives a whole-degree tilt from -10 to 9, so the
            // planes are not all parallel.
            Vector3 rot = new Vector3(UnityEngine.Random.Range(-10, 10), 0, 0);
            buffer.AddMesh(planeMesh, new Vector3(0, 1, 0) * (i * size - len * 0.5f), Quaternion.Euler(rot), size);
        }
        for (int i = 0; i < 9; i++)
        {
            float rand = UnityEngine.Random.Range(-10, 10);
            buffer.AddMesh(planeMesh, new Vector3(1, 0, 0) * (i * size - len * 0.5f), Quaternion.Euler(rand, 0, 90), size);
        }
        buffer.Write(mesh);

        meshFilter.mesh = mesh;
    }


    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position + Bounds.center, Bounds.size);
    }

    public void SetRain(float amount)
    {
        // Calls made before Awake has cloned the material do nothing.
        if (this.materialClone == null)
        {
            return;
        }

        // Lerp clamps amount to 0..1. With the defaults, 0.5 gives an alpha clip of 5.5 and the
        // color halfway between ColorMin and ColorMax.
        this.materialClone.SetFloat("_AlphaClip", Mathf.Lerp(MinAlphaClip, MaxAlphaClip, amount));
        this.materialClone.SetColor("_Color", Color.Lerp(ColorMin, ColorMax, amount));
    }
}
