/*
 * Horizontal perpendiculars: forward (0,0,1) crossed with up gives (-1,0,0), which is left.
 */
using UnityEngine;

public static class Vector3Extensions
{
	public static Vector3 Left (this Vector3 v)
	{
		return Vector3.Cross (v, Vector3.up);
	}

	public static Vector3 Right (this Vector3 v)
	{
		return Vector3.Cross (v, Vector3.down);
	}
}
