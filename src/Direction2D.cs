/// <summary>
/// The order matches Vector2i.Dirs4: code casts a Dirs4 index to a direction and back.
/// </summary>
public enum Direction2D
{
	Up,
	Right,
	Down,
	Left
}
