using System.Linq;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Jobs 36 and 54: the survival-mode select screen and the survival session.
public class SurvivalTests
{
	static SurvivalModeManager SM { get { return Singleton<SurvivalModeManager>.Instance; } }
	static int Coins { get { return StoreInventory.GetItemBalance(StoreAssets.COINS_ITEM_ID); } }
	static int Best(string difficulty) { return Singleton<GameStatistics>.Instance.GetStatValue("STAT_SURVIVAL_HIGH_SCORE_" + difficulty); }
	static SurvivalDifficultySlot Difficulty(string name) { return GameObject.Find(name).GetComponent<SurvivalDifficultySlot>(); }
	static Transform ScoreHolder { get { return GameObject.FindObjectOfType<LevelUI>().BonusPenaltyHolder.transform; } }

	// Picks a difficulty, waits for the planet picker to slide in and taps a planet.
	static void Choose(SurvivalModeSelect select, string difficulty, string planet)
	{
		Difficulty(difficulty).LoadDifficulty();
		Game.Run(1.5f);
		select.PlanetSelection.GetComponentsInChildren<SM_Planet>().First(p => p.PlanetNameText.text == planet).SelectPlanet();
	}

	// Loads survival on Hestia as SurvivalModeSelect.LoadGame does, picks the two weapons of XP level 1 and defends.
	static void Play(DifficultyLevel.name difficulty)
	{
		PlayerPrefs.SetInt("SurvivalModeTutorial", 2);
		CurrentGame.currentGameType = GameManager.GameType.Survival;
		CurrentGame.currentPlanet = MyUniverse.Planets.Hestia;
		CurrentGame.currentDifficultyChosen = difficulty;
		Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Level, true);
		UnitSelectMenu menu = BattleTests.Menu();
		// A null event is enough to select an item, which readies both weapons of level 1.
		foreach (string w in new[] { "Turret", "Rocket Launcher" }) menu.transform.Find("Items/" + w).GetComponent<UnitSelectMenuItem>().OnPointerClick(null);
		menu.LetTheGameBegin();
	}

	// Drags the Turret slot onto the weapon pod of the first enemy below y, then waits for a floating score number.
	static string TurretBelow(float y)
	{
		GameObject enemy = null;
		Assert.True(Game.RunUntil(() => (enemy = SpawnManager.CurrentAliveEnemies.FirstOrDefault(e => e.transform.position.y < y)) != null, 60));
		// The part of the enemy's parent name after its first four characters names the weapon pod
		// in its lane.
		GUIPodScript pod = GameObject.Find("WeaponPod" + enemy.transform.parent.name.Substring(4)).GetComponent<GUIPodScript>();
		UIUnitSlot slot = GameObject.Find("LevelUI").GetComponentsInChildren<UIUnitSlot>().First(s => s.UnitName == "Turret");
		PointerEventData e = new PointerEventData { position = Camera.main.WorldToScreenPoint(pod.transform.position) };
		// Down on the slot, leaving it, entering the pod and releasing: in this order, the unit is
		// dropped on the pod entered last.
		slot.OnPointerDown(e);
		slot.OnPointerExit(e);
		pod.OnPointerEnter(e);
		slot.OnPointerUp(e);
		Assert.True(Game.RunUntil(() => ScoreHolder.GetComponentInChildren<UIText>() != null, 60));
		return ScoreHolder.GetComponentInChildren<UIText>().TextObj.text;
	}

	static SM_LevelEndMenu EndMenu()
	{
		SM_LevelEndMenu end = null;
		Assert.True(Game.RunUntil(() => (end = GameObject.FindObjectOfType<SM_LevelEndMenu>()) != null, 60));
		// Gives the end menu a second to fill its score and rewards.
		Game.Run(1);
		return end;
	}

	static SM_LevelEndMenu QuitFromThePauseMenu()
	{
		GameObject.FindObjectOfType<GeneralHelperMethods>().PauseGame();
		UIPauseMenu pause = GameObject.FindObjectOfType<UIPauseMenu>();
		Assert.Equal("Survive as long as you can!", pause.StageDetailsText.text);
		pause.QuitLevel();
		return EndMenu();
	}

	// Job 36 from the Survival-Mode slot at XP level 3: Hard (level 6) is refused; Back hides Start; Normal on Hestia starts.
	[Fact]
	public void ChoosesADifficultyAndAPlanetThenStarts()
	{
		Game.Boot();
		PlayerPrefs.SetInt("WeaponUpgradeTutorial", 1);
		GameObject.FindObjectOfType<GeneralHelperMethods>().GiveXP(500);
		Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System_Select);
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System_Select"));
		Game.Run(1);
		// The slot is found by its name among the objects tagged UI.
		GameObject.FindGameObjectsWithTag("UI").Select(g => g.GetComponent<PlanetarySlot>()).First(s => s != null && s.SystemNameText.text == "Survival-Mode").GetComponent<Button>().onClick.Invoke();
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_SurvivalMode_Select"));
		Game.Run(1);
		SurvivalModeSelect select = GameObject.FindObjectOfType<SurvivalModeSelect>();
		Assert.Equal("Choose Difficulty", select.DifficultyText.text);
		SurvivalDifficultySlot hard = Difficulty("Hard");
		// Hard adds 15 % to XP and coins and needs XP level 6.
		Assert.Equal(new[] { "+15%", "+15%", "6" }, new[] { hard.XPBonus.text, hard.CoinBonus.text, hard.XPLevelReq.text });
		Assert.True(hard.LockObject.activeSelf && !Difficulty("Normal").LockObject.activeSelf);
		hard.LoadDifficulty();
		Assert.Equal("Not enough XP!", GameObject.Find("PopUpInfo").GetComponent<PopUpHelper>().InfoText.text);

		Choose(select, "Normal", "Hestia");
		Assert.Equal("Normal", select.DifficultyText.text);
		Assert.Equal(new[] { "Hestia", "Eudora", "Nereus", "Nyx" }, select.PlanetSelection.GetComponentsInChildren<SM_Planet>().Select(p => p.PlanetNameText.text));
		Assert.True(select.StartButton.activeSelf);
		// Back clears the chosen difficulty and its highlight and hides Start.
		select.GetComponent<GeneralHelperMethods>().ResetSurvivalModeSelect();
		Assert.Equal("Choose Difficulty", select.DifficultyText.text);
		Assert.False(select.StartButton.activeSelf || Difficulty("Normal").SelectIndicator.enabled);

		Choose(select, "Normal", "Hestia");
		select.LoadGame();
		Assert.True(Game.RunUntil(() => GameObject.Find("SurvivalNormal") != null));
		Assert.Empty(Game.Errors);
	}

	// Job 54: a point a second plus each kill's XP, on the HUD; quitting gives the seconds as coins, the XP, the high score.
	[Fact]
	public void ScoresTheSessionAndQuittingGivesItsRewards()
	{
		Game.Boot();
		Play(DifficultyLevel.name.Normal);
		int coins = Coins, xp = StoreInventory.GetItemBalance(StoreAssets.XP_ID);
		// An enemy still above y 4 is shot down, which scores its 2 XP.
		Assert.Equal("+2", TurretBelow(4));
		Assert.True(Game.RunUntil(() => GameObject.FindObjectOfType<LevelUI>().sm_xpText.text == "2", 2));
		SM_LevelEndMenu end = QuitFromThePauseMenu();
		// One point for each second survived, plus 2 for the kill.
		Assert.Equal(SM.TotalTimeSurvived + 2, SM.TotalScore);
		Assert.Equal(SM.TotalScore.ToString(), end.ScoreText.text);
		// Quitting pays one coin for each second survived.
		Assert.Equal(coins + SM.TotalTimeSurvived, Coins);
		Assert.Equal(xp + 2, StoreInventory.GetItemBalance(StoreAssets.XP_ID));
		// Two reward cards, one for coins and one for XP.
		Assert.Equal(2, end.RewardsContainer.transform.childCount);
		Assert.Equal(SM.TotalScore, Best("NORMAL"));
		// The second enemy of a Normal session is a level-2 one.
		Assert.Equal(2, Singleton<GameDifficultyManager>.Instance.SM_GetEnemyLevelForEnemyCount(2, SM.GetParamsForDifficulty(DifficultyLevel.name.Normal).levelFactor));
		Assert.Empty(Game.Errors);
	}

	// Job 54 on Hard: a crash costs points, an enemy at the planet ends the session, coins get +15 %; a lower score keeps the best.
	[Fact]
	public void HardEndsAtThePlanetWithItsBonusAndALowerScoreKeepsTheBest()
	{
		Game.Boot();
		Play(DifficultyLevel.name.Hard);
		int coins = Coins;
		// An enemy this low reaches the planet before the turret stops it. It takes 2 points off
		// the score and ends the session.
		Assert.Equal("-2", TurretBelow(-2.3f));
		SM_LevelEndMenu end = EndMenu();
		int t = SM.TotalTimeSurvived, best = Best("HARD");
		// The bonus is 15 % rounded down: for example, 40 seconds pay 40 + 6 coins.
		Assert.Equal(coins + t + t * 15 / 100, Coins);
		Assert.Contains("Hard Bonus +" + t * 15 / 100, end.BonusText.text);
		Assert.Equal(t - 2, best);

		Play(DifficultyLevel.name.Hard);
		// A three-second session scores below the saved best, so the best must not change.
		Game.Run(3);
		QuitFromThePauseMenu();
		Assert.False(SM.IsNewBest);
		Assert.Equal(best, Best("HARD"));
		Assert.Empty(Game.Errors);
	}
}
