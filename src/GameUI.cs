using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to handle all major UI functionality.
/// </summary>
public class GameUI : MonoBehaviour
{
	public CropSimulation Simulation;

	public UIButtonContainer SideButtons;

    /// <summary>
    /// Button used to start the new stage.
    /// </summary>
	[SerializeField]
	Button btnNextStage;

	[SerializeField]
	Button btnMonitor;

	[SerializeField]
	Button btnControl;
}
