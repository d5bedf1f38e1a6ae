using DalnoNor.Framework;

namespace DalnoNor.SocialAPI
{
	/// <summary>
	/// The platform's social services: player sign-in, achievements and leaderboards. The promises
	/// resolve on success and reject on failure; GetIdToken resolves with the token string.
	/// </summary>
	public interface ISocial
	{
		bool IsSignedIn();
		SimplePromise SignIn();
		SimplePromise SilentSignIn();
		void SignOut();
		string GetUserId();
		SimplePromise GetIdToken();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void ReportScore(long score, string leaderboardId);
		void UnlockAchievement(string achievementId);
	}
}
