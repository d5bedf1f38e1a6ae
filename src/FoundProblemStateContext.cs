/*
 * Context for the found-problems list. SetProblems rebuilds one card per issue, Close returns to
 * the state recorded by FoundProblemState, and both view methods open ViewProblemsState showing a
 * single issue.
 */
using Slash.Unity.DataBind.Core.Data;

public class FoundProblemStateContext : Context
{
    private FoundProblemState state;

    public bool IsOpen;

    public FoundProblemStateContext(FoundProblemState state)
    {
        this.state = state;
    }

    private Collection<FoundProblemStateItem> foundProblems = new Collection<FoundProblemStateItem>();

    public Collection<FoundProblemStateItem> FoundProblems
    {
        get { return this.foundProblems; } set { this.foundProblems = value; }
    }

    public void SetProblems(System.Collections.Generic.List<IssueInfo> issues)
    {
        // Clearing first makes a repeat call replace the list instead of adding to it.
        FoundProblems.Clear();
        for (int i = 0; i < issues.Count; i++)
        {
            this.FoundProblems.Add(new FoundProblemStateItem(issues[i]));
        }
    }

    public void Close()
    {
        GameStateMachine.Instance.TransitionTo(this.state.PrevStateName);
    }

    public void ViewProblemInfo(CropHistoryItemIssue info)
    {
        // The single issue is wrapped in a list because SetProblems takes one, and the list is
        // loaded into ViewProblemsState before transitioning to it.
        var l = new System.Collections.Generic.List<IssueInfo>();
        l.Add(info.Info);

        GameStateMachine.Instance.ViewProblemsState.SetProblems(l);
        GameStateMachine.Instance.TransitionTo("ViewProblemsState");
    }

    public void ViewIssueInstance(CropIssueInstance issue)
    {


        var l = new System.Collections.Generic.List<IssueInfo>();
        l.Add(issue.Info);

        GameStateMachine.Instance.ViewProblemsState.SetProblems(l);
        GameStateMachine.Instance.TransitionTo("ViewProblemsState");
    }

}
