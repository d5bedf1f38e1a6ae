using UnityEngine;

/// <summary>
/// The achievements that game code unlocks by name. Instance is set when the asset is enabled,
/// which happens once GameManager loads "Achievements/AchievementLookup".
/// </summary>
public class AchievementLookup : ScriptableObject
{
	public static AchievementLookup Instance;

	public AchievementResource FullNaturalEnemies;
	public AchievementResource FullEnvironment;
	public AchievementResource LotsOfMoney;

	void OnEnable()
	{
		Instance = this;
	}
}
