using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootsFromTheLogoToTheMainMenu()
	{
		Game.Boot();
		Assert.Equal(1, PlayerPrefs.GetInt("BootUpCount", 0));
		Assert.True(File.Exists(Path.Combine(Game.DataPath, "PData.pds")));
		Assert.True(Singleton<ProgressionManager>.Instance.initialized);
		Assert.Empty(Game.Errors);
	}
}
