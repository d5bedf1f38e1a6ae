/*
 * Data provider that supplies the Crop of a CropSimulation on the same GameObject, or null if
 * there is none, and pushes it again whenever the context changes.
 */
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;

public class CropContextGetter : DataProvider {
	public override object Value {
		get {
			var sim = GetComponent<CropSimulation>();
			return sim != null ? sim.Crop : null;
		}
	}

	public override void OnContextChanged() {
		base.OnContextChanged();
		this.UpdateValue();
	}

	protected override void UpdateValue() {
		this.OnValueChanged(this.Value);
	}
}
