/*
 * Wraps a farm config so data-bound views can read it through the read-only Farm property.
 */
using Slash.Unity.DataBind.Core.Data;

public class FarmInfoContext : Context
{
    private FarmInfoConfig farmInfo;

    public FarmInfoContext(FarmInfoConfig info)
    {
        this.farmInfo = info;
    }

    public FarmInfoConfig Farm
    {
        get { return this.farmInfo; }
    }
}
