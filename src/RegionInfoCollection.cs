/*
 * Groups regions under a level name key and icon, with an optional link to another collection and
 * an achievement.
 */
using UnityEngine;

public class RegionInfoCollection : ScriptableObject {
    public string LevelNameKey;
    public Sprite Icon;
    public RegionInfoCollection Dependency;
    public bool IsFreePlay;
    public RegionInfo[] Regions;
    public AchievementResource Achievement;
}
