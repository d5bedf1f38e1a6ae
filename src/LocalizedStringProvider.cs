/*
 * Publishes the localized text for Key, passing its own GameObject to the lookup, and republishes
 * it whenever the localization manager reports a language change.
 */
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

/// <summary>
///   Provides the localized string for a key.
/// </summary>
public class LocalizedStringProvider : DataProvider {
    #region Fields

    public string Key;
    LocalizationManager manager;
    #endregion

    #region Properties

    public override object Value {
        get {
            return LocalizationManager.Get ().GetString (Key, this.gameObject);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// The manager fetched here is stored so that OnDisable unsubscribes from the same instance it
    /// subscribed to.
    /// </summary>
    protected override void OnEnable () { base.OnEnable (); (manager = LocalizationManager.Get ()).LanguageChanged += UpdateValue; }
    protected override void OnDisable () { base.OnDisable (); manager.LanguageChanged -= UpdateValue; }
    protected override void UpdateValue () { OnValueChanged (Value); }
    #endregion
}
