/*
 * Empty binding context for the settings menu; it declares no properties or actions.
 */
using Slash.Unity.DataBind.Core.Data;
using DalnoNor.Framework;
using UnityEngine.SceneManagement;
using DalnoNor.Framework.Localization;
using UnityEngine;

public class MainSettingsMenuStateContext : Context
{

}
