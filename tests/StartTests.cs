using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootReachesTitleWithLevelsAndRegions()
	{
		TestScene.Boot();
		Assert.Equal(2, GameManager.Instance.Levels.Count);
		Assert.Equal(4, GameManager.Instance.RegionLookup.Count);
		Assert.Equal(GameManager.Instance.Levels[0].LevelInfo, GameManager.Instance.Levels[1].LevelInfo.Dependency);
	}
}
