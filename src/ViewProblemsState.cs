/// <summary>
/// Adds nothing to FoundProblemState; its constructor only calls the base one.
/// </summary>
public class ViewProblemsState : FoundProblemState
{
	public ViewProblemsState () : base ()
	{
	}
}
