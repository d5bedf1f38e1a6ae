/*
 * Gives each object its own copy of a material on its MeshRenderer, exposes the copy's _ShowInfo
 * float as FogOverride, and destroys the copy with the object.
 */
using UnityEngine;

public class CropMaterial : MonoBehaviour {

	public Material MaterialToUse;

	private Material mat;

	public float FogOverride
	{
		get { return mat.GetFloat("_ShowInfo"); }
		set { mat.SetFloat("_ShowInfo", value); }
	}

	void Awake()
	{
		// The copy keeps FogOverride changes on this object only; FogOverride needs Awake to have
		// run first.
		mat = Instantiate(MaterialToUse);
		var r = GetComponent<MeshRenderer>();
		r.material = mat;
	}

	void OnDestroy()
	{
		if (mat != null)
			Destroy(mat);
	}
}
