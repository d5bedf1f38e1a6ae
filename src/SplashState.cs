using System.Collections;
using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// Loading screen: entering it starts GameManager's content load, which ends in TitleState.
/// </summary>
public class SplashState : GameStateBase
{
	private SplashStateContext bindingContext = new SplashStateContext();

	public override Context Context
	{
		get { return this.bindingContext; }
	}

	public override IEnumerator OnEnter(string prevState)
	{
		this.bindingContext.IsLoading = true;
		GameManager.Instance.BeginLoadContent(() => { this.bindingContext.IsLoading = false; });
		return base.OnEnter(prevState);
	}
}
