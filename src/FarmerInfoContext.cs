/*
 * Exposes a farmer config to bound views, either whole or by Name, which is read from the config
 * on every access.
 */
using Slash.Unity.DataBind.Core.Data;

public class FarmerInfoContext : Context
{
    private FarmerInfoConfig farmerInfo;

    public FarmerInfoContext(FarmerInfoConfig info)
    {
        this.farmerInfo = info;
    }

    public FarmerInfoConfig FarmerInfo
    {
        get { return this.farmerInfo; }
    }

    public string Name
    {
        get { return this.farmerInfo.Name; }
    }
}
