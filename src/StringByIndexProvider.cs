/*
 * Publishes the localized text for Key, passing no GameObject to the lookup, and republishes it on
 * each language change; the manager stored in OnEnable is the one OnDisable unsubscribes from.
 */
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Provides the localized string for a key.
/// </summary>
public class StringByIndexProvider : DataProvider {
	#region Fields

	public string Key;
	LocalizationManager manager;
	#endregion

	#region Properties

	public override object Value {
		get {
			return LocalizationManager.Get().GetString(Key, null);
		}
	}

	#endregion

	#region Methods

	protected override void OnEnable() { base.OnEnable(); (manager = LocalizationManager.Get()).LanguageChanged += UpdateValue; }
	protected override void OnDisable() { base.OnDisable(); manager.LanguageChanged -= UpdateValue; }
	protected override void UpdateValue() { OnValueChanged(Value); }
	#endregion
}
