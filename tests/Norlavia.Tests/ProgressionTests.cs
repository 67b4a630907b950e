/*
 * Checks XP levelling and its notifications, the unlocks registered per level, buying weapon tiers
 * with skill points, statistics and achievements, including what persists through a save and
 * restart. Helper and Stats are looked up again on each use, so after a reboot they reach the new
 * instances. Several tests assert on unlocks, pop-ups and tutorials that appear only after timed
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Lvl = Constants.UnitUpgradeLevel;

public class ProgressionTests
{
	/// <summary>
	/// This is a property rather than a cached field, so each use finds the GeneralHelperMethods
	/// that exists after any reboot.
	/// </summary>
	static GeneralHelperMethods Helper { get { return GameObject.FindObjectOfType<GeneralHelperMethods>(); } }
	static GameStatistics Stats { get { return Singleton<GameStatistics>.Instance; } }
	// Reads the info pop-up, then taps its OK.
	static string PopUpInfo()
	{
		var pop = GameObject.Find("PopUpInfo").GetComponent<PopUpHelper>();
		string text = pop.InfoText.text;
		// Tapping OK and running one second leaves the pop-up closed before the test continues.
		pop.Ok();
		Game.Run(1);
		return text;
	}

	// A scene change saves the game (GameManager.OnLevelWasLoaded); then the player restarts the app.
	static void SaveAndRestart()
	{
		Helper.LoadMainMenu();
		// Three seconds let the main menu load and save before the reboot.
		Game.Run(3);
		Game.Boot(freshSave: false);
	}

	[Fact]
	public void XPLevelsUpWithSkillPointsNotificationMenuAndUnlockMessage()
	{
		Game.Boot();
		var pm = Singleton<ProgressionManager>.Instance;
		// Giving zero XP raises no level-up notification.
		Helper.GiveXP(0);
		Game.Run(0.5f);
		Assert.Null(GameObject.FindObjectOfType<LevelUpNotification>());
		Helper.GiveXP(500);
		Game.Run(0.5f);
		// 500 XP from a fresh start reaches level 3, with two skill points, 175 XP into the level
		// and 400 needed for the next.
		Assert.Equal(3, pm.CurrLevel);
		Assert.Equal(2, pm.GetSkillPointBalance());
		Assert.Equal(175, pm.CurrLevelXP);
		Assert.Equal(400, pm.NextLevelXP);
		Assert.Equal(3, Stats.GetStatValue(GameStatistics.HIGHEST_XP_LEVEL));
		var note = GameObject.FindObjectOfType<LevelUpNotification>();
		Assert.Equal("Level 3", note.LevelText.text);
		Assert.Contains("Weapon Upgrade", note.UnlocksText.text);
		// More XP arrives before the details open, yet the menu still describes level 3, the level
		// the notification was for.
		Helper.GiveXP(300);
		note.ShowLevelUpDetails();
		var menu = GameObject.FindObjectOfType<LevelUpMenu>();
		Assert.Equal("Level 3", menu.LevelText.text);
		var cards = menu.UnlocksContainer.GetComponentsInChildren<RewardCard>().Select(c => c.AmountText.text).ToList();
		Assert.Contains("Weapon Upgrade", cards);
		Assert.Contains("Skill Point", cards);
		// After four seconds the unlock message shows, and two seconds later the weapon-upgrade
		// tutorial appears.
		Game.Run(4);
		Assert.Equal("Unlocked Weapon Upgrade Level 2", GameObject.FindObjectOfType<UIInfoNotification>().infoText.text);
		Game.Run(2);
		Assert.NotNull(GameObject.Find("WeaponUpgradeTutorial"));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void UnlocksPerLevelIgnoreADuplicateId()
	{
		Game.Boot();
		var pm = Singleton<ProgressionManager>.Instance;
		pm.RegisterUnlock("x", "X", 3);
		// A second registration with the same id is ignored, so "x" keeps "X", and the level's own
		// unlocks remain alongside it.
		pm.RegisterUnlock("x", "Y", 3);
		var unlocks = pm.GetUnlocksDictionary(3);
		Assert.Equal("X", unlocks["x"]);
		Assert.Equal("Weapon Upgrade", unlocks["upg_two"]);
		Assert.Equal("Laser Emitter", unlocks["Laser Emitter"]);
		Assert.Equal("Skill Point", unlocks["skill_point"]);
		Assert.Equal("Weapon Upgrade", pm.GetUnlocksDictionary(12)["upg_five"]);
	}

	// Job 57: the unit select menu's unit details hold the upgrade chain; the tier bought scales the unit placed next.
	[Fact]
	public void WeaponTierIsBoughtWithASkillPointSavedAndScalesTheNextUnit()
	{
		UnitSelectMenu menu = BattleTests.PlayStage();
		// Marks the weapon-upgrade tutorial as already seen.
		PlayerPrefs.SetInt("WeaponUpgradeTutorial", 1);
		UpgradeChainItem two = menu.transform.Find("UpgradeChain/two").GetComponent<UpgradeChainItem>();
		UpgradeChainItem three = menu.transform.Find("UpgradeChain/three").GetComponent<UpgradeChainItem>();
		Assert.True(two.LockIndicator.activeSelf);
		// Below level 3, a purchase only shows the pop-up.
		two.BuyUpgrade();
		Assert.Equal("Unlocks at XP Level 3", PopUpInfo());
		Helper.GiveXP(500);
		BattleTests.Pick(menu, "Turret");
		// At level 3 with two skill points, buying tier two for the picked Turret spends one point
		// and updates the item's icon; tier three then requires level 6.
		two.BuyUpgrade();
		Assert.Equal("UpgradeLevel_two", menu.transform.Find("Items/Turret").GetComponent<UnitSelectMenuItem>().CurrentUPGLevelIcon.sprite.name);
		Assert.True(two.OwnedIndicator.activeSelf && three.LockIndicator.activeSelf);
		three.BuyUpgrade();
		Assert.Equal("Unlocks at XP Level 6", PopUpInfo());
		Assert.Equal(1, Singleton<ProgressionManager>.Instance.GetSkillPointBalance());
		Assert.Equal(1, Stats.GetStatValue(GameStatistics.WEAPON_UPGRADE_COUNT));

		BattleTests.Pick(menu, "Rocket Launcher");
		menu.LetTheGameBegin();
		GUIPodScript pod = BattleTests.Pod("WeaponPod3");
		BattleTests.Drag(BattleTests.Slot("Turret"), pod);
		Assert.Equal(230, pod.placedUnit.GetComponent<DefenseSystem>().MaxHealth); // 200 + 15 % for tier two
		Assert.True(pod.placedUnit.GetComponent<UpgradableUnit>().DefaultLevelObject.activeSelf);
		SaveAndRestart();
		// The saved tier is read back after the restart, and a unit with no saved tier reads as
		// tier one.
		Assert.Equal(Lvl.two, Singleton<GameDataManager>.Instance.GetUnitUpgradeLevel("Turret"));
		Assert.Equal(Lvl.one, Singleton<GameDataManager>.Instance.GetUnitUpgradeLevel("NoSuchUnit"));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void StatsIgnoreUnknownIdsKeepMaxAndMinAndSurviveARestart()
	{
		Game.Boot();
		Stats.LogIncreasingStat(GameStatistics.KILLED_ENEMIES, 2);
		// An unknown id is ignored, so no stat exists for it even after the restart.
		Stats.LogIncreasingStat("BOGUS", 1);
		// Listeners of a max or min stat are told what it moved by.
		var added = new List<int>();
		GameStatistics.GameStatisticEvent record = (id, stat, amount) => added.Add(amount);
		GameStatistics.gameStatUpdated += record;
		try
		{
			Stats.LogMaxStat(GameStatistics.ONE_SHOT_SCAN_AMOUNT_MAX, 50);
			Stats.LogMaxStat(GameStatistics.ONE_SHOT_SCAN_AMOUNT_MAX, 20);
			Stats.LogMaxStat(GameStatistics.ONE_SHOT_SCAN_AMOUNT_MAX, 70);
			Stats.LogMinStat(GameStatistics.BEST_CAPTURE_PLANET_TIME, 120);
			Stats.LogMinStat(GameStatistics.BEST_CAPTURE_PLANET_TIME, 90);
		}
		finally { GameStatistics.gameStatUpdated -= record; }
		// Five calls produce three entries: 50 for the first maximum, 20 for the rise from 50 to
		// 70, and one move of the minimum. The call that leaves the maximum at 50 adds nothing.
		Assert.Equal(new[] { 50, 20, -9 }, added);
		SaveAndRestart();
		Assert.Equal(2, Stats.GetStatValue(GameStatistics.KILLED_ENEMIES));
		Assert.Equal(70, Stats.GetStatValue(GameStatistics.ONE_SHOT_SCAN_AMOUNT_MAX));
		Assert.Equal(90, Stats.GetStatValue(GameStatistics.BEST_CAPTURE_PLANET_TIME));
		Assert.Null(Stats.GetGameStat("BOGUS"));
		// Play time accrues while the game runs, so it is above zero after the reload.
		Assert.True(Stats.GetStatValue(GameStatistics.TOTAL_PLAY_TIME) > 0);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void AchievementIsSentOnceRefreshAsksFirstAndResetClears()
	{
		var sent = new List<string>();
		Action<GP_AchievementResult> record = r => sent.Add(r.achievementId);
		GooglePlayManager.ActionAchievementUpdated += record;
		try
		{
			// A save from before the achievements' thresholds changed: the code's definitions hold.
			Game.Boot();
			Singleton<GameDataManager>.Instance.SaveAchievements(new Dictionary<string, VELTEREL_Achievement> { { "YOUR_ACHIEVEMENT_ID_10",
				new VELTEREL_Achievement("YOUR_ACHIEVEMENT_ID_10", false, GameStatistics.METEOR_STRIKES_CALLED, 5, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal) } });
			Singleton<GameDataManager>.Instance.Save();
			Game.Boot(freshSave: false);
			// One strike before and one after a restart send the achievement only once, so its
			// unlocked state is kept through the save.
			Stats.LogIncreasingStat(GameStatistics.METEOR_STRIKES_CALLED, 1);
			SaveAndRestart();
			Stats.LogIncreasingStat(GameStatistics.METEOR_STRIKES_CALLED, 1);
			Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_10" }, sent);

			// Cancelling the refresh confirmation sends nothing; confirming sends the unlocked
			// achievement again.
			Helper.RefreshAchievements();
			GameObject.Find("PopUpConfirm").GetComponent<PopUpHelper>().Cancel();
			Game.Run(1);
			Assert.Single(sent);
			Helper.RefreshAchievements();
			GameObject.Find("PopUpConfirm").GetComponent<PopUpHelper>().Confirm();
			Game.Run(1);
			Assert.Equal(2, sent.Count);

			// After a reset, one more strike sends it again, a third time in all.
			Helper.ResetAchievements();
			Stats.LogIncreasingStat(GameStatistics.METEOR_STRIKES_CALLED, 1);
			Assert.Equal(3, sent.Count(id => id == "YOUR_ACHIEVEMENT_ID_10"));
			Assert.Empty(Game.Errors);
		}
		finally { GooglePlayManager.ActionAchievementUpdated -= record; }
	}
}
