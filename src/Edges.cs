/// <summary>
/// Cell edges as bits; EdgeMap keeps them in one byte per cell.
/// </summary>
[System.Flags]
public enum Edges : byte
{
	None = 0,
	Up = 1,
	Right = 2,
	Down = 4,
	Left = 8
}
