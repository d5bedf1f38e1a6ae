using Slash.Unity.DataBind.Core.Data;

/// <summary>
/// Base binding context of a DynamicState.
/// </summary>
public class DynamicStateContext : Context
{
}
