using System.Collections.Generic;

/// <summary>
/// Snapshots of the grid, one per recorded stage.
/// </summary>
public class LevelDataRecord
{
	public List<StageDataRecord> Stages;

	public LevelDataRecord(int stages)
	{
		Stages = new List<StageDataRecord>(stages);
	}
}
