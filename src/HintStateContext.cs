using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// The hint popup: GameStateMachine.ShowHint fills and opens it, the player closes it.
/// </summary>
public class HintStateContext : Context
{
	private readonly Property<string> hintTextProperty = new Property<string>();
	private readonly Property<bool> isOpenProperty = new Property<bool>();

	public string HintText
	{
		get { return this.hintTextProperty.Value; }
		set { this.hintTextProperty.Value = value; }
	}

	public bool IsOpen
	{
		get { return this.isOpenProperty.Value; }
		set { this.isOpenProperty.Value = value; }
	}

	public void Close()
	{
		IsOpen = false;
	}
}
