using System.Collections.Generic;
using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// An issue that outlives its crop: it stays on the farm for Info.SurvivalTurns stages through its
/// survival methods (debris, rogue sprouts, seed...). Clearing every method ends it early.
/// </summary>
public class CropSurvivalIssue : Context
{
	private IssueInfo info;
	private int turnsRemaining;
	private List<SurvivalMethods> activeSurvivalMethods = new List<SurvivalMethods>();

	public CropSurvivalIssue(IssueInfo info)
	{
		this.info = info;
		ResetTurns();
	}

	public IssueInfo Info
	{
		get { return info; }
	}

	public List<SurvivalMethods> ActiveSurvivalMethods
	{
		get { return activeSurvivalMethods; }
	}

	/// <summary>
	/// Counts one stage down; false once the turns are spent.
	/// </summary>
	public bool NextTurn()
	{
		turnsRemaining--;
		return turnsRemaining > 0;
	}

	/// <summary>
	/// Starts over as if just carried over: full turns and every survival method of the issue.
	/// </summary>
	public void ResetTurns()
	{
		turnsRemaining = info.SurvivalTurns;
		activeSurvivalMethods.Clear();
		activeSurvivalMethods.AddRange(info.SurvivalMethods);
	}

	public bool HasActiveSurvivalMethod(SurvivalMethods method)
	{
		return activeSurvivalMethods.Contains(method);
	}

	public void RemoveActiveSurvivalMethod(SurvivalMethods method)
	{
		activeSurvivalMethods.Remove(method);
	}
}
