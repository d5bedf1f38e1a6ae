/// <summary>
/// What a control does to each tile it is applied to.
/// </summary>
public enum CropTileActionType
{
	None,
	FullWipe
}
