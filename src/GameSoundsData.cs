/*
 * Asset holding the music and gameplay sound cues. The copy enabled most recently becomes the
 * static Instance.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "TORDANOR2/GameSoundsData")]
public class GameSoundsData : ScriptableObject
{
	public static GameSoundsData Instance;

	public SoundResource MenusMusic;
	public SoundResource GameMusic;

	[Space(20)]
	public SoundResource Monitor;
	public SoundResource SpotSelect_OnSelect;
	public SoundResource SpotSelect_OnDeselect;
	public SoundResource Radius_OnSelect;
	public SoundResource Radius_OnDeselect;
	public SoundResource AddMoney;
	public SoundResource SpendMoney;
	public SoundResource CropRotate;
	public SoundResource HarvestRevealTile;
	public SoundResource HarvestTile;

	/// <summary>
	/// Instance stays null until Unity loads the asset, for example through
	/// GameManager.LoadContent.
	/// </summary>
	void OnEnable()
	{
		Instance = this;
	}
}
