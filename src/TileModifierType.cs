/// <summary>
/// Tile modifier kinds; None is zero, the default, before SeveritySpread.
/// </summary>
public enum TileModifierType
{
	None,
	SeveritySpread
}
