/// <summary>
/// Side of its trigger that a popup opens on.
/// </summary>
public enum PopupAnchor
{
	Top,
	Bottom,
	Left,
	Right
}
