/*
 * Bindable open flag for the red list dialog, with Show and Close setting it.
 */
using Slash.Unity.DataBind.Core.Data;

public class RedListDialog : Context
{
    private readonly Property<bool> isOpenProperty = new Property<bool>();

    public bool IsOpen
    {
        get { return this.isOpenProperty.Value; }
        set { this.isOpenProperty.Value = value; }
    }

    public void Show()
    {
        this.IsOpen = true;
    }

    public void Close()
    {
        this.IsOpen = false;
    }
}
