/*
 * Integer grid coordinate with component-wise arithmetic, conversion onto the XZ plane and a
 * four-way direction lookup. It serves as a dictionary key elsewhere, and Equals compares both
 * components.
 */
using UnityEngine;

public struct Vector2i
{
	public int x;
	public int y;

	public static readonly Vector2i[] Dirs4;
	public static readonly Vector2i[] UnitRectDirs;

	static Vector2i ()
	{
		// In GetDirection's terms these are Up, Right, Down and Left, in that order.
		Dirs4 = new Vector2i[] {
			new Vector2i (0, -1), 
			new Vector2i (1, 0), 
			new Vector2i (0, 1), 
			new Vector2i (-1, 0)
		};

		// Corner offsets of a unit square, walked from the origin around its edges.
		UnitRectDirs = new Vector2i[] {
			new Vector2i (0, 0), 
			new Vector2i (1, 0), 
			new Vector2i (1, 1), 
			new Vector2i (0, 1)
		};
	}

	public Vector2i (int x = 0, int y = 0)
	{
		this.x = x;
		this.y = y;
	}

	public static Vector2i operator + (Vector2i v0, Vector2i v1)
	{
		return new Vector2i (v0.x + v1.x, v0.y + v1.y);
	}

	public static Vector2i operator - (Vector2i v0, Vector2i v1)
	{
		return new Vector2i (v0.x - v1.x, v0.y - v1.y);
	}

	public static Vector2i operator * (Vector2i v0, int amount)
	{
		return new Vector2i (v0.x * amount, v0.y * amount);
	}

	public override bool Equals (System.Object obj)
	{
		// Check for null values and compare run-time types.
		if (obj is Vector2i) {
			Vector2i v2 = (Vector2i)obj;
			return v2.x == x && v2.y == y;
		}
		return base.Equals (obj);
	}

	public static bool operator == (Vector2 first, Vector2i second)
	{
		return first.x == second.x && first.y == second.y;
	}

	public static bool operator != (Vector2 first, Vector2i second)
	{
		return !(first == second);
	}
		
	public Vector3 ToVec3_XZ (float yPos = 0f)
	{
		return new Vector3 (x, yPos, y);
	}

	public static Direction2D GetDirection (Vector2i v0, Vector2i v1)
	{
		int deltaX = v1.x - v0.x;
		int deltaY = v1.y - v0.y;

		// Horizontal wins only when it is strictly larger, so ties go vertical. For example, (0,0)
		// to (2,-2) gives Up, and (0,0) to (3,1) gives Right.
		if (Mathf.Abs (deltaX) > Mathf.Abs (deltaY)) {
			return deltaX < 0 ? Direction2D.Left : Direction2D.Right;
		} else {
			return deltaY < 0 ? Direction2D.Up : Direction2D.Down;
		}
	}

	public override string ToString ()
	{
		return string.Format ("[{0}, {1}]", x, y);
	}
}
