// Stand-in for the platform's game services (player sign-in, achievements, leaderboards; the
// platform's SDK and its servers are not here): plain C#, in-process, in memory.
using System;
using System.Collections.Generic;

namespace GameServices
{
	/// <summary>
	/// One device's game services. Nobody is signed in until a sign-in is made, and a sign-in
	/// succeeds only when an account is configured: User, taken at start from the environment
	/// variable GAME_SERVICES_USER.
	/// </summary>
	public static class GameServicesPlatform
	{
		public static string User = Environment.GetEnvironmentVariable("GAME_SERVICES_USER");

		public static bool IsSignedIn { get; private set; }
		public static string UserId { get; private set; }
		public static List<string> UnlockedAchievements = new List<string>();
		public static List<KeyValuePair<string, long>> ReportedScores = new List<KeyValuePair<string, long>>();
		public static int AchievementsUIShown;
		public static int LeaderboardUIShown;

		/// <summary>
		/// Signs the configured account in; false when none is configured.
		/// </summary>
		public static bool SignIn()
		{
			if (string.IsNullOrEmpty(User))
			{
				return false;
			}
			IsSignedIn = true;
			UserId = User;
			return true;
		}

		public static void SignOut()
		{
			IsSignedIn = false;
			UserId = null;
		}

		/// <summary>
		/// A token naming the signed-in account, or null when nobody is signed in.
		/// </summary>
		public static string GetIdToken()
		{
			return IsSignedIn ? "idtoken-" + UserId : null;
		}

		public static bool UnlockAchievement(string id)
		{
			if (!IsSignedIn)
			{
				return false;
			}
			if (!UnlockedAchievements.Contains(id))
			{
				UnlockedAchievements.Add(id);
			}
			return true;
		}

		public static bool ReportScore(string leaderboardId, long score)
		{
			if (!IsSignedIn)
			{
				return false;
			}
			ReportedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
			return true;
		}

		public static void ShowAchievementsUI()
		{
			AchievementsUIShown++;
		}

		public static void ShowLeaderboardUI()
		{
			LeaderboardUIShown++;
		}

		/// <summary>
		/// Back to the start: signed out, nothing recorded, User read again from the environment.
		/// </summary>
		public static void Reset()
		{
			SignOut();
			User = Environment.GetEnvironmentVariable("GAME_SERVICES_USER");
			UnlockedAchievements.Clear();
			ReportedScores.Clear();
			AchievementsUIShown = 0;
			LeaderboardUIShown = 0;
		}
	}
}
