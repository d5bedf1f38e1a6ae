/*
 * Binding context for the control view dialog, holding one card built from a control's info; Close
 * has the owning state return to the previous state.
 */
using Slash.Unity.DataBind.Core.Data;

public class ControlViewDialogStateContext : Context {
	private ControlViewDialogState state;
	private readonly Property<ControlSelectionDialogCardBase> controlProperty = new Property<ControlSelectionDialogCardBase>();

	public ControlViewDialogStateContext(ControlViewDialogState state) {
		this.state = state;
	}

    public ControlSelectionDialogCardBase Control {
		get {
			return this.controlProperty.Value;
        }
        set {
			this.controlProperty.Value = value;
        }
    }

	public void Close() {
		state.GotoPrevState();
	}

	public void SetControl(CropControlInfo info) {
		Control = new ControlSelectionDialogCardBase(info);
	}
}
