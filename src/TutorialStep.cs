/*
 * Asset holding one tutorial step's settings: filter flags, an allowed control category and an
 * array of allowed controls.
 */
using UnityEngine;

public class TutorialStep : ScriptableObject {

    public bool FilterControls;

    public bool FilterControlCategory;
    public CropControlType AllowedControlCategory;

    public CropControlInfo[] AllowedControls = new CropControlInfo[0];

}
