using UnityEngine;

/// <summary>
/// An achievement of the platform's game services, by its Id there. Unlock reports it once, while
/// signed in; later calls do nothing.
/// </summary>
public class AchievementResource : ScriptableObject
{
	public string Id;

	private bool unlocked;

	public void Unlock()
	{
		if (this.unlocked || SocialContext.Instance == null || !SocialContext.Instance.API.IsSignedIn())
		{
			return;
		}
		this.unlocked = true;
		SocialContext.Instance.API.UnlockAchievement(Id);
	}
}
