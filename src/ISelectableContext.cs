/// <summary>
/// A context that a list view can mark as the selected one.
/// </summary>
public interface ISelectableContext
{
	bool Selected { get; set; }
}
