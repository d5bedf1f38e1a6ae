using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// Binding context of the loading screen; IsLoading is true while the game's content loads.
/// </summary>
public class SplashStateContext : Context
{
	private readonly Property<bool> isLoadingProperty = new Property<bool>();

	public bool IsLoading
	{
		get { return this.isLoadingProperty.Value; }
		set { this.isLoadingProperty.Value = value; }
	}
}
