using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

/// <summary>
///   Provides the localized string for a key.
/// </summary>
public class LocalizedStringProvider : DataProvider {
    #region Fields

    public string Key;
    #endregion

    #region Properties

    public override object Value {
        get {
            // Passes its own GameObject to the lookup, unlike StringByIndexProvider, which passes
            // null.
            return LocalizationManager.Get ().GetString (Key, this.gameObject);
        }
    }

    #endregion

    #region Methods

    protected override void UpdateValue () { }
    #endregion
}
