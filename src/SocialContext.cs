using DalnoNor.SocialAPI;
using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// The platform's social services for the game. The API is made at once in the constructor, since
/// the login state reads it while the state machine is being built.
/// </summary>
public class SocialContext : Context
{
	/// <summary>
	/// Leaderboard of the money made by selling harvests.
	/// </summary>
	public const string LeaderboardId = "leaderboard_money";

	static SocialContext instance;

	private readonly Property<bool> isAuthenticatedProperty = new Property<bool>();
	private ISocial api;

	public SocialContext()
	{
		instance = this;
		this.api = new PlatformGameServices();
	}

	public static SocialContext Instance
	{
		get { return instance; }
	}

	public ISocial API
	{
		get { return this.api; }
	}

	public bool IsAuthenticated
	{
		get { return this.isAuthenticatedProperty.Value; }
		set { this.isAuthenticatedProperty.Value = value; }
	}

	/// <summary>
	/// Reports money made by a sale to the leaderboard.
	/// </summary>
	public void AddScore(int score)
	{
		this.api.ReportScore(score, LeaderboardId);
	}
}
