/*
 * Plain serializable records for the server's save data: a user profile, level sessions made of
 * crop cycles with their scores, controls and issues, and a loaded save game holding the profile
 * and completed region ids. The lists start out as empty instances, so callers can add to them
 * directly.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DBUserProfile
{
    public string Email;
    public string Name;
    public string Company;
    public string Gender;
    public string Location;
}

[Serializable]
public class DBCropCycleControl
{
    public int ControlId;
    public int Stage;
    public bool Valid;
}

[Serializable]
public class DBCropCycleIssue
{
    public int IssueId;
}

[Serializable]
public class DBCropCycle
{
    public int PlantedCropId;
        
    // Scores
    public int PreventionScore;
    public int MonitoringScore;
    public int ControlScore;
    public int Yield;
    public int Environment;

    public List<DBCropCycleControl> Controls = new List<DBCropCycleControl>();
    public List<DBCropCycleIssue> Issues = new List<DBCropCycleIssue>();

    // Generated based on index of Farm and CropCycle
    public int FarmIndex;
    public int CycleNum;
}

[Serializable]
public class DBLevelSession
{
    public int LevelId;
    public bool Passed;

    public List<DBCropCycle> CropCycles = new List<DBCropCycle>();
}

/// <summary>
/// Unlike the records above, this class is not marked Serializable.
/// </summary>
public class DBSaveGameData
{
    public DBUserProfile Profile;
    public List<int> CompletedRegions = new List<int>();
}
