/*
 * Draws a two-colour background plane. Each frame it scales the plane to cover the camera's view
 * at the far clip distance, and eases its colours toward the targets set through SetTargetColors
 * after mixing in the tint and darkening by Brightness. Awake registers the static Instance and
 * gives the renderer its own copy of the material, so colour changes don't touch the shared asset.
 * OnDestroy destroys that copy.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class BackgroundGradient : MonoBehaviour
{
    public static BackgroundGradient Instance;

    public Camera Cam;
    public Material GradientMaterial;
    public float PlaneSize = 10.0f;
    public float PaddingScale = 1.1f;

    private Material material;

    public Color Color0 = Color.white;
    public Color Color1 = Color.white;
    public Color TargetColor0 = Color.white;
    public Color TargetColor1 = Color.white;
    public float ColorTweenSpeed = 1.0f;
    
    public Color Tint = Color.white;
    [Range(0, 1)]
    public float TintAmount;
    [Range(0, 1)]
    public float Brightness = 1.0f;

    void Awake()
    {
        Instance = this;
        material = Instantiate(GradientMaterial);
        var mr = GetComponent<MeshRenderer>();
        mr.material = material;
    }

    public void SetTargetColors(Color color0, Color color1)
    {
        this.TargetColor0 = color0;
        this.TargetColor1 = color1;
    }

    void OnDestroy()
    {
        DestroyImmediate(material);
    }

    void Update()
    {
        // Scale plane to fit camera's view
        float far = Cam.farClipPlane;
        // Example: a far plane of 1000 and a 60 degree field of view give h = 2·1000·tan 30° ≈
        // 1155; with PlaneSize 10 and padding 1.1 the z scale is about 127.
        float h = 2.0f * far * Mathf.Tan(Cam.fieldOfView * .5f * Mathf.Deg2Rad);
        float w = h * Cam.aspect;
        transform.localScale = new Vector3(w / PlaneSize, 1.0f, h / PlaneSize) * PaddingScale;
        
        Color c0 = Color.Lerp(Color.black, Color.Lerp(TargetColor0, Tint, TintAmount), Brightness);
        Color c1 = Color.Lerp(Color.black, Color.Lerp(TargetColor1, Tint, TintAmount), Brightness);

        Color0 = Color.Lerp(Color0, c0, Time.deltaTime*ColorTweenSpeed);
        Color1 = Color.Lerp(Color1, c1, Time.deltaTime * ColorTweenSpeed);

        material.SetColor("_Color0", Color0);
        material.SetColor("_Color1", Color1);
    }
}
