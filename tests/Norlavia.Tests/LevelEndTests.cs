using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LevelEndTests
{
	static GameManager GM { get { return Singleton<GameManager>.Instance; } }
	static int Stat(string id) { return Singleton<GameStatistics>.Instance.GetStatValue(id); }
	static int Balance(string id) { return StoreInventory.GetItemBalance(id); }
	static GUIPodScript Pod(string name) { return GameObject.Find(name).GetComponent<GUIPodScript>(); }
	static T Shown<T>() where T : Component { return GameObject.FindObjectOfType<T>(); }

	// Loads the level as SurvivalModeSelect.LoadGame or PlanetPlayMenu.PlayButtonClick do, with the tutorials that pause it done.
	internal static void Load(GameManager.GameType type, MyUniverse.Planets planet, string stageId, DifficultyLevel.name difficulty)
	{
		// These tutorials would pause the level; marking them seen keeps the run going.
		foreach (string t in new[] { "WeaponTutorial", "StartDefendingTutorial", "ModuleSwipeCollectTutorial", "WeaponUpgradeTutorial" }) PlayerPrefs.SetInt(t, 1);
		PlayerPrefs.SetInt("SurvivalModeTutorial", 2);
		CurrentGame.currentGameType = type;
		// Alpha-R24 is the first system in the catalogue.
		CurrentGame.currentSystemID = "Alpha-R24";
		CurrentGame.currentPlanet = planet;
		// Survival has no stage: a null stageId leaves both the stage and its properties null. A
		// stage without that difficulty gets null properties from Find.
		CurrentGame.currentStage = stageId == null ? null : Singleton<PlanetSystemDetails>.Instance.GetPlanetStage(stageId);
		CurrentGame.currentStageProps = stageId == null ? null : CurrentGame.currentStage.stageProperties.Find(p => p.difficulty == difficulty);
		CurrentGame.currentDifficultyChosen = difficulty;
		Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Level, true);
	}

	// Picks the weapons in the loadout menu and taps Defend.
	static void Defend(params string[] weapons)
	{
		UnitSelectMenu menu = BattleTests.Menu();
		foreach (string w in weapons) menu.transform.Find("Items/" + w).GetComponent<UnitSelectMenuItem>().OnPointerClick(null);
		// Checked here so that a pick that assigned nothing fails at once.
		Assert.True(menu.GameStartButton.interactable);
		menu.LetTheGameBegin();
	}

	// On Normal the stage's slots hold Turret and Rocket Launcher and its enemies come with no loadout menu.
	internal static void PlayHestia(DifficultyLevel.name difficulty = DifficultyLevel.name.Normal)
	{
		Load(GameManager.GameType.Normal, MyUniverse.Planets.Hestia, "HestiaS1", difficulty);
		if (difficulty != DifficultyLevel.name.Normal) Defend("Turret", "Rocket Launcher");
		else Assert.True(Game.RunUntil(PreAssigned));
	}

	internal static bool PreAssigned()
	{
		GameObject ui = GameObject.Find("LevelUI");
		// The scene check keeps an old LevelUI from counting during a load. Two slots must hold
		// Turret or Rocket Launcher.
		return Game.Scene == "Scene_Main_Level" && ui != null && ui.GetComponentsInChildren<UIUnitSlot>().Count(s => s.UnitName == "Turret" || s.UnitName == "Rocket Launcher") == 2;
	}

	// Drags a weapon from its slot onto a pod.
	static GameObject Place(string unit, GUIPodScript pod)
	{
		UIUnitSlot slot = GameObject.Find("LevelUI").GetComponentsInChildren<UIUnitSlot>().First(s => s.UnitName == unit);
		PointerEventData e = new PointerEventData { position = Camera.main.WorldToScreenPoint(pod.transform.position) };
		slot.OnPointerDown(e);
		slot.OnPointerExit(e);
		pod.OnPointerEnter(e);
		slot.OnPointerUp(e);
		// Null when the pod refused the unit.
		return pod.placedUnit;
	}

	// Taps an occupied pod: its upgrade menu opens.
	static UpgradeMenu TapPod(GUIPodScript pod)
	{
		// The enter comes first, as on a real tap, before the click opens the menu.
		pod.OnPointerEnter(null);
		pod.OnClick();
		return Shown<UpgradeMenu>();
	}

	// Job 44: a drag released on empty space locks nothing; released on an enemy, the weapon turns onto it and follows it until it dies.
	[Fact]
	public void InSurvivalADragFromAWeaponPodLocksItOntoAnEnemy()
	{
		Game.Boot();
		Singleton<ProgressionManager>.Instance.GiveXP(100);
		Load(GameManager.GameType.Survival, MyUniverse.Planets.Hestia, null, DifficultyLevel.name.Normal);
		Defend("Turret", "Rocket Launcher", "Laser Turret", "Space Mine");
		GUIPodScript pod = Pod("WeaponPod3");
		Transform turret = Place("Turret", pod).transform;
		GameObject enemy = null;
		Assert.True(Game.RunUntil(() => (enemy = SpawnManager.CurrentAliveEnemies.FirstOrDefault(e => e.transform.position.y < 5 && e.transform.parent.name != "Lane3")) != null, 60));
		// A drag begun and ended at the screen's corner releases on empty space, so the turret
		// keeps pointing up.
		Input.mousePosition = Vector3.zero;
		pod.OnBeginDrag(null);
		Game.Run(0.1f);
		pod.OnEndDrag(null);
		Game.Run(1);
		Assert.Equal(Vector3.up, turret.up);
		Input.mousePosition = Camera.main.WorldToScreenPoint(enemy.transform.position);
		// The mouse is put on the enemy again before the release, because the enemy has moved
		// during the 0.05 s.
		pod.OnBeginDrag(null);
		Game.Run(0.05f);
		// The EH marker follows the pointer onto the enemy.
		Assert.Equal(enemy.transform.position, GameObject.Find("EH").transform.position);
		Input.mousePosition = Camera.main.WorldToScreenPoint(enemy.transform.position);
		pod.OnEndDrag(null);
		Game.Run(0.6f);
		// Within 0.05 of the direction to the enemy after 0.6 s of turning.
		Assert.True(Vector3.Distance(turret.up, (enemy.transform.position - turret.position).normalized) < 0.05f);
		Assert.True(Game.RunUntil(() => !enemy.activeSelf, 60));
		Game.Run(1);
		// Once its target is gone, the turret points up again.
		Assert.Equal(Vector3.up, turret.up);
	}

	// Job 47: with none left a power-up opens the store; one double damage runs 10 s with its cooldown; repair, shield and sell.
	[Fact]
	public void APodsUpgradeMenuUsesPowerUpsRepairsAndSells()
	{
		Game.Boot();
		PlayHestia();
		GUIPodScript pod = Pod("WeaponPod1");
		GameObject turret = Place("Turret", pod);
		// Outside survival, a drag from a pod locks nothing and shows no EH marker.
		pod.OnBeginDrag(null);
		Assert.Null(GameObject.Find("EH"));
		UpgradeMenu menu = TapPod(pod);
		Assert.Equal("UpgradeMenuUp", menu.name);
		menu.UseDoubleDamage();
		// With no double damage left, the store opens on the Power-Ups tab and the game pauses.
		Assert.True(Shown<StoreUI>().transform.Find("PowerUps").GetComponent<StoreUITab>().TabContent.activeSelf);
		Game.Run(0.1f);
		Assert.Equal(0, Time.timeScale);
		Shown<StoreUI>().CloseStore();
		// Two double damages: one to use, one to show that a second use during the first spends
		// nothing.
		StoreInventory.GiveItem(StoreAssets.DOUBLE_DAMAGE_ID, 2);
		StoreInventory.GiveItem(StoreAssets.SHIELD_ID, 1);
		TapPod(pod).UseDoubleDamage();
		Assert.Equal(1, Balance(StoreAssets.DOUBLE_DAMAGE_ID));
		menu = TapPod(pod);
		// Disabled while the first double damage runs, so the call below does not spend the
		// second.
		Assert.False(menu.DoubleDamageButton.interactable);
		menu.UseDoubleDamage();
		Assert.Equal(1, Balance(StoreAssets.DOUBLE_DAMAGE_ID));
		// 10.5 s outlasts the 10 s effect, so it is counted as used once.
		Game.Run(10.5f);
		Assert.Equal(1, Stat("STAT_DD_USED"));
		DefenseSystem defense = turret.GetComponent<DefenseSystem>();
		// 5 damage, so Repair has something to restore.
		defense.DecreaseDefense(5, turret.GetComponent<ObjectData>());
		Assert.True(defense.Health < defense.MaxHealth);
		TapPod(pod).Repair();
		Assert.Equal(defense.MaxHealth, defense.Health);
		TapPod(pod).UseShield();
		Assert.True(turret.GetComponent<DefenseUnit>().isShield);
		Assert.Equal(new[] { 0, 1 }, new[] { Balance(StoreAssets.SHIELD_ID), Stat("STAT_SHIELD_USED") });
		TapPod(pod).Sell();
		Assert.False(turret.activeSelf || pod.isOccupied);
		Assert.Empty(Game.Errors);
	}

	// Taps the HUD's meteor strike button, then the pop-up's Confirm or Cancel.
	internal static void CallMeteorStrike(bool confirm)
	{
		Shown<LevelUI>().CallMeteorStrike();
		PopUpHelper popUp = GameObject.Find("PopUpConfirm").GetComponent<PopUpHelper>();
		if (confirm) popUp.Confirm(); else popUp.Cancel();
		// 0.3 s lets the Confirm or Cancel take effect before the caller checks.
		Game.Run(0.3f);
	}

	// Job 48: with none left the store opens on Power-Ups and the game stays paused; Cancel does nothing; one strikes every enemy.
	[Fact]
	public void AMeteorStrikeOpensTheStoreWithNoneLeftAndStrikesTheEnemiesWithOne()
	{
		Game.Boot();
		PlayHestia();
		CallMeteorStrike(true);
		Assert.True(Shown<StoreUI>().transform.Find("PowerUps").GetComponent<StoreUITab>().TabContent.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Shown<StoreUI>().CloseStore();
		StoreInventory.GiveItem(StoreAssets.METEOR_STRIKE_ID, 1);
		Assert.True(Game.RunUntil(() => SpawnManager.CurrentAliveEnemies.Count >= 2));
		// Cancel keeps the strike, so the balance stays 1.
		CallMeteorStrike(false);
		Assert.Equal(1, Balance(StoreAssets.METEOR_STRIKE_ID));
		int enemies = SpawnManager.CurrentAliveEnemies.Count;
		CallMeteorStrike(true);
		Button button = Shown<LevelUI>().MeteorStrikeObj.GetComponent<Button>();
		Assert.Equal(new[] { 0, 1 }, new[] { Balance(StoreAssets.METEOR_STRIKE_ID), Stat("STAT_METEOR_STRIKES_CALLED") });
		Assert.False(button.interactable);
		Game.Run(3);
		// At least the enemies counted before the strike die; more may have spawned since.
		Assert.True(Stat("STAT_KILLED_ENEMIES") >= enemies);
		// The button, off right after the strike, is ready again within 10 s.
		Game.Run(7);
		Assert.True(button.interactable);
		Assert.Empty(Game.Errors);
	}

	// Job 49 (and the objectives of job 50's pause menu): EudoraS1's objective pauses the game until its panel closes;
	// the pause menu shows its progress; a second weapon lost (sold) fails the stage with the objective's text.
	[Fact]
	public void AStageObjectivePausesUntilReadAndFailsTheStageWhenBroken()
	{
		Game.Boot();
		Singleton<ProgressionManager>.Instance.GiveXP(100);
		Load(GameManager.GameType.Normal, MyUniverse.Planets.Eudora, "EudoraS1", DifficultyLevel.name.Normal);
		UIGenericInfo info = null;
		Assert.True(Game.RunUntil(() => (info = Shown<UIGenericInfo>()) != null));
		Game.Run(0.1f);
		Assert.Equal(new[] { "Stage Objectives", "Lose no more than 1 weapons" }, new[] { info.HeadingText.text, info.InfoText.text });
		Assert.Equal(0, Time.timeScale);
		info.CloseInfo();
		Assert.Equal(1, Time.timeScale);
		Defend("Turret", "Rocket Launcher", "Laser Turret", "Space Mine");
		Place("Turret", Pod("WeaponPod1"));
		// The first weapon sold counts as lost: that is 1 of the 1 allowed, so the stage goes on.
		TapPod(Pod("WeaponPod1")).Sell();
		GameObject.Find("Helpers").GetComponent<GeneralHelperMethods>().PauseGame();
		UIPauseMenu pause = Shown<UIPauseMenu>();
		UIObjectiveDetail objective = pause.ObjectivesContainer.GetComponentInChildren<UIObjectiveDetail>();
		Assert.Equal(new[] { "Eudora - Stage 1 - Normal", "Objectives" }, new[] { pause.StageDetailsText.text, pause.ObjectivesHeader.text });
		Assert.Equal(new[] { "Lose no more than 1 weapons", "1", "1" }, new[] { objective.ObjectiveText.text, objective.currProgText.text, objective.targetText.text });
		GameObject.Find("Helpers").GetComponent<GeneralHelperMethods>().UnPauseGame();
		Assert.False(GM.isLevelEnded);
		Place("Rocket Launcher", Pod("WeaponPod2"));
		// The second lost weapon breaks the objective and ends the level at once.
		TapPod(Pod("WeaponPod2")).Sell();
		Assert.True(GM.isLevelEnded);
		// After 20 s no enemy is left on the lanes.
		Game.Run(20);
		Assert.Empty(SpawnManager.CurrentAliveEnemies);
		Assert.True(Game.RunUntil(() => Shown<LevelFailedMenu>() != null));
		Assert.Equal("Stage Objective: Lose no more than 1 weapons - Failed!", Shown<LevelFailedMenu>().LevelFailedInfoText.text);
		Assert.Empty(Game.Errors);
	}

	// Job 50: a stage without objectives shows no panel; pause freezes, resume (twice) runs; restart reloads the level, quit leaves it.
	[Fact]
	public void PausesResumesRestartsAndQuitsTheLevel()
	{
		Game.Boot();
		PlayHestia();
		Assert.Null(Shown<UIGenericInfo>());
		GeneralHelperMethods helpers = GameObject.Find("Helpers").GetComponent<GeneralHelperMethods>();
		helpers.PauseGame();
		UIPauseMenu pause = Shown<UIPauseMenu>();
		// Hestia's stage has no objectives, so the header is empty.
		Assert.Equal(new[] { "Hestia - Stage 1 - Normal", "" }, new[] { pause.StageDetailsText.text, pause.ObjectivesHeader.text });
		Assert.Equal(0, Time.timeScale);
		helpers.UnPauseGame();
		Assert.False(pause.gameObject.activeSelf);
		GM.PauseGameWithoutMenu();
		// A pause without the menu is lifted by the same UnPauseGame.
		Game.Run(0.1f);
		helpers.UnPauseGame();
		Assert.Equal(1, Time.timeScale);
		helpers.RestartLevel();
		// The old Helpers object is destroyed by the reload and compares equal to null, showing
		// the scene really was loaded again.
		Assert.True(Game.RunUntil(() => helpers == null && PreAssigned()));
		GM.PauseGame();
		Shown<UIPauseMenu>().QuitLevel();
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System"));
		Assert.Empty(Game.Errors);
	}

	// Job 51: the first enemy at the planet fails the stage: the loss is logged once, "level_lost" plays and the menu says why.
	[Fact]
	public void AnEnemyAtThePlanetFailsTheStageOnce()
	{
		Game.Boot();
		PlayHestia(DifficultyLevel.name.Hard);
		Assert.True(Game.RunUntil(() => Shown<LevelFailedMenu>() != null, 120));
		Assert.Equal("Aliens invaded our Planet!", Shown<LevelFailedMenu>().LevelFailedInfoText.text);
		Assert.Contains(Singleton<AudioManager>.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "level_lost");
		// A second failure call is ignored, so each loss statistic stays at 1.
		GM.LevelFailedEvent(); // the next enemy at the planet
		Game.Run(2);
		Assert.Equal(new[] { 1, 1 }, new[] { Stat("STAT_LOST_NUMBER"), Stat("STAT_HARD_LOST_COUNT") });
		Assert.Empty(Game.Errors);
	}

	// Plays on until done: a meteor strike each time enemies are on the lanes and the button is ready.
	internal static void StrikeUntil(Func<bool> done)
	{
		StoreInventory.GiveItem(StoreAssets.METEOR_STRIKE_ID, 30);
		Button button = Shown<LevelUI>().MeteorStrikeObj.GetComponent<Button>();
		Assert.True(Game.RunUntil(() =>
		{
			// Strikes only when the button is off cooldown and there are enemies to hit.
			if (button.interactable && SpawnManager.CurrentAliveEnemies.Count > 0) CallMeteorStrike(true);
			return done();
		}, 300));
	}

	internal static string[] Cards(LevelWonMenu menu)
	{
		// The reward cards are filled a frame after the menu shows.
		Game.Run(0.1f);
		return menu.RewardsContainer.GetComponentsInChildren<RewardCard>().Select(c => c.Icon.sprite.name + " " + c.AmountText.text).ToArray();
	}

	// Job 46: the mothership drops a pick-up; the win (within 3 s) waits for it; a tap collects 10-20 of its kind and the menu opens.
	[Fact]
	public void TheMothershipsDropHoldsTheWinMenuUntilItIsTapped()
	{
		Game.Boot();
		PlayHestia(DifficultyLevel.name.Hard);
		PickUp drop = null;
		StrikeUntil(() => (drop = Shown<PickUp>()) != null);
		// 5 more seconds pass without a tap, and the win menu still waits for the drop.
		Game.Run(5);
		Assert.Null(Shown<LevelWonMenu>());
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		int before = resources.Coins + resources.CP;
		drop.OnPointerClick(null);
		// One pick-up is worth 10 to 20 coins or crystals.
		Assert.InRange(resources.Coins + resources.CP - before, 10, 20);
		Assert.True(Game.RunUntil(() => Shown<LevelWonMenu>() != null, 2));
		Assert.Empty(Game.Errors);
	}

	// Job 46's rules: no drops on a tutorial stage, none of an item the enemy may not drop (given up after retries);
	// without a list, several drops spread on a circle, each of 25-54 crystals or coins.
	[Fact]
	public void DropsFollowTheStageAndTheEnemysList()
	{
		Game.Boot();
		ItemDropSystem drops = Singleton<ItemDropSystem>.Instance;
		CurrentGame.currentGameType = GameManager.GameType.Normal;
		CurrentGame.currentStage = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage("tut101");
		// On the tutorial stage tut101 nothing drops.
		drops.DropRandomItemsAtPosition(Vector3.zero, 3);
		CurrentGame.currentStage = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage("HestiaS1");
		// Gem is not an item this enemy may drop, so nothing appears.
		drops.DropRandomItemsAtPosition(Vector3.zero, 1, new List<ItemDrop> { new ItemDrop { dropItemID = "Gem", maxDropValue = 5 } });
		Assert.Null(Shown<PickUp>());
		drops.DropRandomItemsAtPosition(Vector3.zero, 3);
		PickUp[] dropped = GameObject.FindGameObjectsWithTag("PickUp").Select(g => g.GetComponent<PickUp>()).ToArray();
		Assert.Equal(3, dropped.Length);
		ResourceManager resources = Singleton<ResourceManager>.Instance;
		int before = resources.Coins + resources.CP;
		foreach (PickUp p in dropped)
		{
			// Each drop lies 0.5 units from the centre, to 3 decimals.
			Assert.Equal(0.5f, p.transform.position.magnitude, 3);
			p.OnPointerClick(null);
		}
		// 3 drops of 25 to 54 each: 3 × 25 = 75 up to 3 × 54 = 162.
		Assert.InRange(resources.Coins + resources.CP - before, 75, 162);
	}

	// Job 52: the win menu gives HestiaS1's Normal rewards and shows their cards; Next goes back to the system; a second win gives less.
	[Fact]
	public void WinningGivesTheStagesRewardsAndLessOnAReplay()
	{
		Game.Boot();
		PlayHestia();
		LevelWonMenu won = null;
		StrikeUntil(() => (won = Shown<LevelWonMenu>()) != null);
		// The first win on Normal gives 75 coins, 20 XP and a medium scanner.
		Assert.Equal(new[] { "coins_gold 75", "xp_currency 20", "scanner_medium 1" }, Cards(won));
		Assert.Equal(new[] { 20, 1, 1 }, new[] { Balance(StoreAssets.XP_ID), Balance(StoreAssets.SCANNER_MEDIUM_ID), Stat("STAT_WIN_NUMBER") });
		Assert.Contains(Singleton<AudioManager>.Instance.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "level_won");
		won.GetComponent<GeneralHelperMethods>().LoadNextAvailable();
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System"));
		PlayHestia();
		StrikeUntil(() => (won = Shown<LevelWonMenu>()) != null);
		// A replay gives 75 → 37 coins, 20 → 2 XP and no scanner, so the XP balance becomes 20 + 2
		// = 22.
		Assert.Equal(new[] { "coins_gold 37", "xp_currency 2" }, Cards(won));
		Assert.Equal(new[] { 22, 1, 2 }, new[] { Balance(StoreAssets.XP_ID), Balance(StoreAssets.SCANNER_MEDIUM_ID), Stat("STAT_WIN_NUMBER") });
		Assert.Empty(Game.Errors);
	}

	// Job 53: a win on Hard before Normal is not recorded, though it becomes the last stage completed and is saved;
	// a stage not on the named planet is ignored; Normal then Hard are recorded, saved, and unlock the next stage.
	[Fact]
	public void RecordsAStageDoneOnlyInDifficultyOrder()
	{
		Game.Boot();
		PlayHestia(DifficultyLevel.name.Hard);
		StrikeUntil(() => Shown<LevelWonMenu>() != null);
		Game.Run(0.1f);
		// Reboots from the save written by the win.
		Game.Boot(false);
		GameDataManager data = Singleton<GameDataManager>.Instance;
		Assert.Equal("HestiaS1", data.GetLastCompletedStageID());
		Assert.False(data.GetStageCompletionStatus("HestiaS1", DifficultyLevel.name.Hard));
		// EudoraS1 is not on Hestia, so this call changes nothing: the last stage and Eudora's
		// lock stay as they were.
		data.SetStageStatus("EudoraS1", "Hestia", DifficultyLevel.name.Normal, true);
		Assert.Equal("HestiaS1", data.GetLastCompletedStageID());
		Assert.True(data.GetLockStatusOfStage(Singleton<PlanetSystemDetails>.Instance.GetPlanetStage("EudoraS1")));
		// Normal comes before Hard, so both are recorded and EudoraS1 unlocks after the reload.
		data.SetStageStatus("HestiaS1", "Hestia", DifficultyLevel.name.Normal, true);
		data.SetStageStatus("HestiaS1", "Hestia", DifficultyLevel.name.Hard, true);
		Game.Boot(false);
		data = Singleton<GameDataManager>.Instance;
		Assert.True(data.GetStageCompletionStatus("HestiaS1", DifficultyLevel.name.Hard));
		Assert.False(data.GetLockStatusOfStage(Singleton<PlanetSystemDetails>.Instance.GetPlanetStage("EudoraS1")));
		Assert.Empty(Game.Errors);
	}
}
