/*
 * Wraps a farm's configuration in an asset: the farmer, optional crop type and history overrides,
 * and issues tied to stages.
 */
using UnityEngine;

public class FarmInfo : ScriptableObject {
    public FarmInfoConfig Data;
}

[System.Serializable]
public class FarmInfoConfig {
    [SerializeField]
    private FarmerInfo farmer = null;
    private FarmerInfoConfig farmerInfo = null;
    [SerializeField]
    private IssueInfo cropHistoryOverride;
    [SerializeField]
    private CropTileInfo cropTypeOverride;

    [SerializeField]
    private IssueSpawnData[] issueOverrides = new IssueSpawnData[0];
    public FarmerInfoConfig Farmer {
        get {
            // An assigned FarmerInfo asset takes priority. The value given to the setter is used
            // only when no asset is assigned, and because it is not serialized it lasts only at
            // runtime.
            return farmer == null ? farmerInfo : farmer.Data;
        }
        set {
            farmerInfo = value;
        }
    }

    public IssueInfo CropHistoryOverride {
        get {
            return cropHistoryOverride;
        }
    }

    public IssueSpawnData[] IssueOverrides {
        get {
            return issueOverrides;
        }
    }

    public CropTileInfo CropTypeOverride {
        get {
            return cropTypeOverride;
        }
    }

    [System.Serializable]
    public class IssueSpawnData {
        public int Stage;
        public IssueInfo Issue;
    }
}
