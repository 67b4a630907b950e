using System;
using System.Linq;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Tut = UITutorialSystem.TutorialType;

// Jobs 60 and 61: tutorials and hints; the test-level and cheat helpers.
public class TutorialTests
{
	/// <summary>
	/// Looked up on every access, so each test gets the instance that exists after its own
	/// Game.Boot.
	/// </summary>
	static GeneralHelperMethods Helper { get { return GameObject.FindObjectOfType<GeneralHelperMethods>(); } }

	// Waits for a panel, then closes it as its button does: back to the pool, and the game runs again.
	internal static void Close(string panel)
	{
		Assert.True(Game.RunUntil(() => GameObject.Find(panel) != null));
		Game.Run(0.1f);
		Helper.UnPauseGame();
		Helper.ReturnObjectToPool(GameObject.Find(panel));
	}

	// Job 60, tut101: +25 crystals and the Basic panel (paused); enemies only start after the first weapon is placed.
	[Fact]
	public void Tutorial1PausesOnItsPanelsAndEnemiesWaitForTheFirstWeapon()
	{
		Game.Boot();
		PlanetTests.OpenPlanet("Hestia");
		PlanetTests.Menu("Tutorial 1").LoadPlanetPlayMenu();
		Assert.True(Game.RunUntil(() => GameObject.Find("BasicTutorial") != null));
		Game.Run(0.1f);
		Assert.Equal(0, Time.timeScale);
		// The tutorial's +25 crystals on a starting 100 gives 125.
		Assert.Equal(125, Singleton<ResourceManager>.Instance.CP);
		Assert.Equal(1, PlayerPrefs.GetInt("BasicTutorial"));
		Close("BasicTutorial");
		Game.Run(5);
		Assert.Empty(SpawnManager.CurrentAliveEnemies);
		GUIPodScript pod = BattleTests.Pod("WeaponPod1");
		BattleTests.Drag(BattleTests.Slot("Turret"), pod);
		// Compared as Vector2 because WorldToScreenPoint puts depth in z, and the hand is matched
		// only by its screen x and y.
		Assert.Equal((Vector2)Camera.main.WorldToScreenPoint(pod.transform.position), (Vector2)GameObject.Find("UITutorialHand").transform.position);
		Close("StartDefendingTutorial");
		Assert.True(Game.RunUntil(() => SpawnManager.CurrentAliveEnemies.Count > 0));
		Assert.Empty(Game.Errors);
	}

	// Job 60: a panel shows once (its flag), survival's twice; the same hand target twice is ignored.
	[Fact]
	public void EachTutorialShowsOnceSurvivalTwiceAndAHandTargetOnce()
	{
		Game.Boot();
		UITutorialSystem tutorials = Singleton<UITutorialSystem>.Instance;
		Helper.OpenQuestsMenu();
		Close("QuestsTutorial");
		// Its flag is already set, so a second request returns null.
		Assert.Null(tutorials.ShowTutorial(Tut.Quests));
		GameObject info = tutorials.ShowTutorial(Tut.FirstGameInfo);
		Game.Run(2.5f);
		Assert.Equal(2, info.GetComponentsInChildren<Text>().Length);
		PlanetTests.OpenPlanet("Hestia");
		Game.Run(0.5f);
		Assert.NotNull(GameObject.Find("UITutorialHand"));
		// Same target the planet screen already pointed at, so this 10-second request is ignored
		// and the hand is gone after 3 seconds.
		tutorials.ShowTutorialHand(PlanetTests.Menu("Tutorial 1").Heading.gameObject, UITutorialSystem.HandType.Click, 10);
		Game.Run(3);
		Assert.Null(GameObject.Find("UITutorialHand"));
		// Survival's flag at 1 still allows one more showing; only the second call is refused.
		PlayerPrefs.SetInt("SurvivalModeTutorial", 1);
		Assert.NotNull(tutorials.ShowTutorial(Tut.SurvivalMode));
		Assert.Null(tutorials.ShowTutorial(Tut.SurvivalMode));
		Assert.Empty(Game.Errors);
	}

	// Job 61: the test stage's setters, then LoadTestLevel plays it; SetMWFU takes only "1"; bad text throws.
	[Fact]
	public void TestLevelHelpersSetUpAndPlayTheTestStage()
	{
		Game.Boot();
		Helper.OpenTestAccess();
		Assert.NotNull(GameObject.Find("TempTestAccess"));
		Helper.GiveVirtualItem(StoreAssets.SCANNER_SMALL_ID);
		Helper.GiveXP(100);
		Helper.TakeXP(40);
		Assert.Equal(1, Singleton<ResourceManager>.Instance.GetVirtualGoodBalance(StoreAssets.SCANNER_SMALL_ID));
		// 100 given minus 40 taken leaves 60.
		Assert.Equal(60, Soomla.Store.StoreInventory.GetItemBalance(StoreAssets.XP_ID));
		Close("FirstPlanetScannerTutorial");
		Helper.SetMWFU("1");
		Helper.SetECFB("2.5");
		Assert.Throws<FormatException>(() => Helper.SetELFB("x"));
		Helper.LoadTestLevel();
		Assert.True(Game.RunUntil(() => GameObject.Find("UnitSelectMenu") != null));
		Assert.Equal("test101", CurrentGame.currentStage.ID);
		Assert.True(CurrentGame.currentStageProps.MWFU);
		Assert.Equal(5, GameObject.FindObjectOfType<LevelUI>().ProgressSlider.maxValue);
		Assert.Equal("4 Remaining", GameObject.FindObjectOfType<UnitSelectMenu>().UnitsAvailableCount.text);
		// Any text other than "1" clears the flag.
		Helper.SetMWFU("2");
		Assert.False(CurrentGame.currentStageProps.MWFU);
		Assert.Empty(Game.Errors);
	}
}
