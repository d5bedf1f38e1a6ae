using System;
using DalnoNor.Framework;
using GameServices;

namespace DalnoNor.SocialAPI
{
	/// <summary>
	/// ISocial over the platform's game services. Scores and achievements reach the service only
	/// while signed in.
	/// </summary>
	public class PlatformGameServices : ISocial
	{
		public bool IsSignedIn()
		{
			return GameServicesPlatform.IsSignedIn;
		}

		public SimplePromise SignIn()
		{
			if (GameServicesPlatform.SignIn())
			{
				return SimplePromise.Resolved();
			}
			return SimplePromise.Rejected(new Exception("Sign-in failed"));
		}

		/// <summary>
		/// No sign-in screen is shown on this platform, so a silent sign-in is the same sign-in.
		/// </summary>
		public SimplePromise SilentSignIn()
		{
			return SignIn();
		}

		public void SignOut()
		{
			GameServicesPlatform.SignOut();
		}

		public string GetUserId()
		{
			return GameServicesPlatform.UserId;
		}

		public SimplePromise GetIdToken()
		{
			string token = GameServicesPlatform.GetIdToken();
			if (token == null)
			{
				return SimplePromise.Rejected(new Exception("Not signed in"));
			}
			return SimplePromise.Resolved(token);
		}

		public void ShowAchievementsUI()
		{
			GameServicesPlatform.ShowAchievementsUI();
		}

		public void ShowLeaderboardUI()
		{
			GameServicesPlatform.ShowLeaderboardUI();
		}

		public void ReportScore(long score, string leaderboardId)
		{
			GameServicesPlatform.ReportScore(leaderboardId, score);
		}

		public void UnlockAchievement(string achievementId)
		{
			GameServicesPlatform.UnlockAchievement(achievementId);
		}
	}
}
