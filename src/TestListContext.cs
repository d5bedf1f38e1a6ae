/*
 * Builds a data-binding context that holds twenty item contexts, each exposing a bindable Text set
 * to "Item 0" through "Item 19" when constructed.
 */
using Slash.Unity.DataBind.Core.Data;

public class TestListContext : Context
{
    private Collection<TestListItemContext> list = new Collection<TestListItemContext>();

    public TestListContext()
    {
        for (var i = 0; i < 20; i++)
        {
            this.List.Add(new TestListItemContext(i));
        }
    }

    public Collection<TestListItemContext> List
    {
        get { return this.list; }
    }
}
public class TestListItemContext : Context
{
    /// <summary>
    /// Text reads and writes go through this property so that bound views see the value.
    /// </summary>
    private readonly Property<string> textProperty = new Property<string>();

    public TestListItemContext(int index)
    {
        this.Text = "Item " + index;
    }

    public string Text
    {
        get { return this.textProperty.Value; }
        set { this.textProperty.Value = value; }
    }
}
