using System;
using System.Linq;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
	static GameManager GM { get { return Singleton<GameManager>.Instance; } }
	static ResourceManager RM { get { return Singleton<ResourceManager>.Instance; } }
	static int Stat(string id) { return Singleton<GameStatistics>.Instance.GetStatValue(id); }
	/// <summary>
	/// Pointer events carry the object's screen point as Camera.main sees it, so the game's hit
	/// tests land on that object. A scene without a main camera throws here.
	/// </summary>
	internal static PointerEventData At(GameObject go) { return new PointerEventData { position = Camera.main.WorldToScreenPoint(go.transform.position) }; }
	internal static GUIPodScript Pod(string name) { return GameObject.Find(name).GetComponent<GUIPodScript>(); }
	/// <summary>
	/// Enemies are children of their lane, named "Lane1" to "Lane5". Substring(4) keeps the number,
	/// so an enemy on "Lane3" maps to "WeaponPod3".
	/// </summary>
	static GUIPodScript PodOf(GameObject enemy) { return Pod("WeaponPod" + enemy.transform.parent.name.Substring(4)); }
	internal static UIUnitSlot Slot(string unit)
	{
		// Module slots are objects named after the unit, such as "PowerModuleSlot". Weapon slots
		// are looked up in LevelUI by UnitName, and First throws when none matches.
		GameObject module = GameObject.Find(unit + "Slot");
		return module != null ? module.GetComponent<UIUnitSlot>() : GameObject.Find("LevelUI").GetComponentsInChildren<UIUnitSlot>().First(s => s.UnitName == unit);
	}

	// Loads the level as SurvivalModeSelect.LoadGame or StageMenu + PlanetPlayMenu.PlayButtonClick do.
	static UnitSelectMenu Load(GameManager.GameType type, string stageId, DifficultyLevel.name difficulty)
	{
		LevelEndTests.Load(type, MyUniverse.Planets.Hestia, stageId, difficulty);
		return Menu();
	}

	// Waits for the loadout menu.
	internal static UnitSelectMenu Menu()
	{
		// Waits for all 14 items, the same count as the unit catalogue, so Pick can find any of
		// them by name.
		Assert.True(Game.RunUntil(() => GameObject.Find("UnitSelectMenu") != null && GameObject.Find("Items").transform.childCount == 14));
		return GameObject.FindObjectOfType<UnitSelectMenu>();
	}

	/// <summary>
	/// Each call boots afresh, so a test starts from a new save and an empty error list.
	/// </summary>
	internal static UnitSelectMenu PlayStage() { Game.Boot(); return Load(GameManager.GameType.Normal, "HestiaS1", DifficultyLevel.name.Hard); }

	internal static void Pick(UnitSelectMenu menu, params string[] weapons)
	{
		// The click is sent with null event data, so the item's handler must not read it.
		foreach (string w in weapons) menu.transform.Find("Items/" + w).GetComponent<UnitSelectMenuItem>().OnPointerClick(null);
	}

	static void Defend()
	{
		UnitSelectMenu menu = PlayStage();
		Pick(menu, "Turret", "Rocket Launcher");
		menu.LetTheGameBegin();
	}

	// Presses a slot, drags out of it and lets go over a pod.
	internal static void Drag(UIUnitSlot slot, GUIPodScript pod)
	{
		// The events come in the order a real drag gives them: press on the slot, leave it, enter
		// the pod, release. All carry the pod's screen point, so the drop lands there.
		PointerEventData e = At(pod.gameObject);
		slot.OnPointerDown(e);
		slot.OnPointerExit(e);
		pod.OnPointerEnter(e);
		slot.OnPointerUp(e);
	}

	static void Tap(UIUnitSlot slot)
	{
		// Press, release and click all happen on the slot itself. The unit is selected but not
		// dropped, and a later tap decides where it goes.
		PointerEventData e = At(slot.gameObject);
		slot.OnPointerDown(e);
		slot.OnPointerUp(e);
		slot.OnPointerClick(e);
	}

	// Jobs 37-45 together: Play, loadout, modules, weapons placed where enemies come, the shielded mothership, the win.
	[Fact]
	public void PlaysAStageFromThePlayButtonToItsWin()
	{
		Defend();
		Drag(Slot("PowerModule"), Pod("ModulePod1"));
		Drag(Slot("CrystalModule"), Pod("ModulePod2"));
		ResourceProductionUnit[] modules = { Pod("ModulePod1").placedUnit.GetComponent<ResourceProductionUnit>(), Pod("ModulePod2").placedUnit.GetComponent<ResourceProductionUnit>() };
		UIUnitSlot[] weapons = { Slot("Turret"), Slot("Rocket Launcher") };
		Enemy mothership = null;
		bool won = false, turned = false, shieldGone = false, fullWhileShielded = true, nearDeath = false;
		SpawnManager.LevelWon onWon = () => won = true;
		Action<GameObject> onNearDeath = o => nearDeath |= o == mothership.gameObject;
		// These events are static and outlive the test, so the handlers are removed in finally
		// even when RunUntil throws.
		SpawnManager.levelWon += onWon;
		DefenseSystem.objectNearingDeath += onNearDeath;
		try
		{
			Game.RunUntil(() =>
			{
				// Tapping both modules every frame collects their output at once, so crystals keep
				// up with placing weapons.
				foreach (ResourceProductionUnit m in modules) m.OnPointerClick(null);
				// Only enemies below y 4 get a weapon. ToArray takes a snapshot so the list can
				// change while units are placed.
				foreach (GameObject enemy in SpawnManager.CurrentAliveEnemies.Where(e => e.transform.position.y < 4).ToArray())
					foreach (UIUnitSlot s in weapons) if (enemy.activeSelf && !PodOf(enemy).isOccupied) Drag(s, PodOf(enemy));
				// The mothership is looked up until it appears; from then on its state is sampled
				// on every frame it is active.
				if (mothership == null) mothership = SpawnManager.CurrentAliveEnemies.Select(e => e.GetComponent<Enemy>()).FirstOrDefault(e => e.isMotherShip);
				else if (mothership.gameObject.activeSelf)
				{
					shieldGone |= !mothership.isShield;
					// Once the shield has gone this stays true. Before that, any health below the
					// full 150 makes it false for good.
					fullWhileShielded &= shieldGone || mothership.Defense.Health == 150;
					// A placed weapon whose up vector leaves the vertical has turned to aim at
					// something.
					turned |= Enumerable.Range(1, 5).Any(i => Pod("WeaponPod" + i).placedUnit != null && Pod("WeaponPod" + i).placedUnit.transform.up.x != 0);
				}
				// GM.isLevelEnded also stops the loop on a loss, which the Assert.True(won) below
				// then reports.
				return won || GM.isLevelEnded;
			}, 300);
		}
		finally { SpawnManager.levelWon -= onWon; DefenseSystem.objectNearingDeath -= onNearDeath; }
		Assert.True(won);
		Slider progress = GameObject.FindObjectOfType<LevelUI>().ProgressSlider; // the stage's 3 and the mothership
		Assert.Equal(new[] { 4f, 4f, 4f }, new[] { Stat("STAT_KILLED_ENEMIES"), progress.value, progress.maxValue });
		Assert.True(shieldGone && fullWhileShielded && nearDeath);
		Assert.True(turned);
		Assert.Empty(Game.Errors);
	}

	// Job 37.
	[Fact]
	public void SetsUpTheLevelForAStageAndForSurvival()
	{
		UnitSelectMenu menu = PlayStage();
		LevelUI ui = GameObject.FindObjectOfType<LevelUI>();
		Assert.Equal(new[] { "Lane1", "Lane2", "Lane3", "Lane4", "Lane5" }, GM.constants.Lanes.Select(l => l.name));
		Assert.Equal(ui.WorldUICanvas.transform, GameObject.Find("Level_Default").transform.parent);
		Assert.Null(GameObject.Find("Level_Default").GetComponent<RawImage>().texture);
		Assert.Equal("250", ui.crystalText.text);
		// The Hard stage gives 2 weapon slots; survival below gives 4.
		Assert.Equal(2, ui.SlotsLeft.transform.childCount + ui.SlotsRight.transform.childCount);
		Assert.Equal(4, ui.ProgressSlider.maxValue);
		Assert.Equal("2 Remaining", menu.UnitsAvailableCount.text);

		// A fresh boot before the second load, so nothing from the stage run carries into
		// survival.
		Game.Boot();
		menu = Load(GameManager.GameType.Survival, null, DifficultyLevel.name.Normal);
		ui = GameObject.FindObjectOfType<LevelUI>();
		Assert.NotNull(GameObject.Find("SurvivalNormal"));
		Assert.Equal(200, RM.CP);
		Assert.Equal(4, ui.SlotsLeft.transform.childCount + ui.SlotsRight.transform.childCount);
		Assert.True(ui.sm_ScoreObj.activeSelf && !ui.ProgressSliderObj.activeSelf);
		Assert.Equal("Survival: Normal", menu.StageName.text);
		Assert.Empty(Game.Errors);
	}

	// Job 38: a locked weapon assigns nothing; Defend waits for every slot; Cancel gives a weapon back.
	[Fact]
	public void PicksTheLoadoutAndDefendWaitsForEverySlot()
	{
		UnitSelectMenu menu = PlayStage();
		// Tesla Destroyer is locked and takes no slot, so only Turret counts, leaving 1 of 2.
		Pick(menu, "Tesla Destroyer", "Turret");
		Assert.Equal("1 Remaining", menu.UnitsAvailableCount.text);
		Assert.False(menu.GameStartButton.interactable);
		Pick(menu, "Rocket Launcher");
		Assert.Equal("Defend!", menu.UnitsAvailableCount.text);
		Assert.True(menu.GameStartButton.interactable);
		// Cancel frees the slot again, so the count goes back up and Defend is disabled.
		Slot("Rocket Launcher").CancelButton.OnPointerClick(null);
		Assert.Equal("1 Remaining", menu.UnitsAvailableCount.text);
		Assert.False(menu.GameStartButton.interactable);
		Pick(menu, "Rocket Launcher");
		menu.LetTheGameBegin();
		Assert.Null(GameObject.Find("UnitSelectMenu"));
		UIUnitSlot rocket = Slot("Rocket Launcher");
		Assert.True(rocket.slot.GetComponent<Button>().interactable);
		Assert.Equal("75", rocket.crystalsReqText.text);
		Assert.True(Game.RunUntil(() => SpawnManager.CurrentAliveEnemies.Count > 0));
		Assert.Empty(Game.Errors);
	}

	// Job 39: wrong pod type, empty space and an occupied pod give the unit back; an unaffordable slot stays disabled.
	[Fact]
	public void PlacesUnitsOnlyIntoFreePodsOfTheirTypeAndAtTheirCost()
	{
		Defend();
		UIUnitSlot turret = Slot("Turret");
		GUIPodScript pod = Pod("WeaponPod3");
		Drag(turret, Pod("ModulePod1"));
		Assert.False(Pod("ModulePod1").isOccupied);
		Tap(turret);
		// A tap at this screen point, away from every pod, drops the selection and refunds it, so
		// crystals stay at 250.
		GameObject.FindObjectOfType<UITouchListener>().OnPointerClick(new PointerEventData { position = new Vector2(640, 700) });
		Assert.Null(GM.constants.currentSelectedUnitObject);
		Assert.Equal(250, RM.CP);
		Tap(turret);
		// The selected unit is placed by entering and clicking the pod, not by a drag.
		pod.OnPointerEnter(At(pod.gameObject));
		pod.OnClick();
		Assert.Equal("Turret", pod.placedUnit.name);
		// Turret costs 50 crystals: 250 → 200.
		Assert.Equal(new[] { 200, 225 }, new[] { RM.CP, RM.PP });
		Assert.False(turret.slot.GetComponent<Button>().interactable);
		Drag(Slot("Rocket Launcher"), pod);
		Assert.Equal("Turret", pod.placedUnit.name);
		Drag(Slot("Rocket Launcher"), Pod("WeaponPod2"));
		Drag(Slot("PowerModule"), Pod("ModulePod1"));
		Game.Run(5.5f);
		Drag(Slot("PowerModule"), Pod("ModulePod2"));
		// 25 crystals are left, below the Turret's 50, so its slot stays disabled with red cost
		// text even after 5 more seconds.
		Assert.Equal(25, RM.CP);
		Game.Run(5);
		Assert.False(turret.slot.GetComponent<Button>().interactable);
		Assert.Equal(Color.red, turret.crystalsReqText.color);
		// Pressing a disabled slot selects nothing.
		turret.OnPointerDown(At(pod.gameObject));
		Assert.Null(GM.constants.currentSelectedUnitObject);
		Assert.Empty(Game.Errors);
	}

	// Job 40.
	[Fact]
	public void ModulesProduceCrystalsAndPowerThatATapCollects()
	{
		Defend();
		// The crystal module's slot shows its yield, 25.
		Assert.Equal("25", GameObject.Find("CrystalModuleSlot").GetComponent<UIModuleSlot>().ProdValueText.text);
		Drag(Slot("CrystalModule"), Pod("ModulePod1"));
		Drag(Slot("PowerModule"), Pod("ModulePod2"));
		Assert.Equal(new[] { 200, 200 }, new[] { RM.CP, RM.PP });
		// 21 s of production, collected by one tap on the crystal module and a pointer enter on
		// the power module: 200 → 275 each.
		Game.Run(21);
		Pod("ModulePod1").placedUnit.GetComponent<ResourceProductionUnit>().OnPointerClick(null);
		Pod("ModulePod2").placedUnit.GetComponent<ResourceProductionUnit>().OnPointerEnter(null);
		Assert.Equal(new[] { 275, 275 }, new[] { RM.CP, RM.PP });
		// The HUD text follows a frame later, so it is read after another second.
		Game.Run(1);
		Assert.Equal("275", GameObject.FindObjectOfType<LevelUI>().crystalText.text);
		Assert.Empty(Game.Errors);
	}

	// Jobs 41 and 42: a fixed wave of 3 on 3 lanes; the first enemy at the planet fails the level and stops the rest.
	[Fact]
	public void WavesComeDownTheLanesAndAnEnemyAtThePlanetFailsTheLevel()
	{
		Defend();
		Assert.True(Game.RunUntil(() => SpawnManager.CurrentAliveEnemies.Count > 0));
		Assert.Equal("Enemy Spaceships Approaching!", GameObject.Find("FXTextIndication").GetComponent<TextMesh>().text);
		Assert.True(Game.RunUntil(() => SpawnManager.CurrentAliveEnemies.Count >= 3));
		// The first three enemies come on three different lanes.
		Assert.Equal(3, SpawnManager.CurrentAliveEnemies.Take(3).Select(e => e.transform.parent.name).Distinct().Count());
		GameObject first = SpawnManager.CurrentAliveEnemies[0];
		float y = first.transform.position.y;
		Game.Run(1);
		Assert.True(first.transform.position.y < y);
		Assert.True(Game.RunUntil(() => GM.isLevelEnded, 60));
		// After the failure nothing more spawns, and every enemy left is held still.
		int alive = SpawnManager.CurrentAliveEnemies.Count;
		Game.Run(20);
		Assert.Equal(alive, SpawnManager.CurrentAliveEnemies.Count);
		Assert.All(SpawnManager.CurrentAliveEnemies, e => Assert.Equal(Vector2.zero, e.GetComponent<Rigidbody2D>().velocity));
	}

	// The rules of enemy damage: one that dies burning sets its neighbour on fire; one that dies under an EMP fires again
	// once the pool hands it out; an enemy's value is that of the level the session asks for (Hard: level 3 at the 13th).
	[Fact]
	public void FireSpreadsAtDeathAnEMPEndsWithTheEnemyAndTheValueFollowsTheLevel()
	{
		Defend();
		Assert.True(Game.RunUntil(() => SpawnManager.CurrentAliveEnemies.Count >= 2));
		GameObject burning = SpawnManager.CurrentAliveEnemies[0], near = SpawnManager.CurrentAliveEnemies[1];
		// Puts the neighbour 0.3 units away so the fire spread reaches it.
		near.transform.position = burning.transform.position + new Vector3(0.3f, 0, 0);
		burning.GetComponent<Enemy>().TakeDamage(DamageSystem.DamageType.Fire, 5, 10);
		// Half a second lets the fire take hold before the death.
		Game.Run(0.5f);
		burning.GetComponent<DeathSystem>().Die();
		Game.Run(2);
		DefenseSystem nearHealth = near.GetComponent<DefenseSystem>();
		Assert.True(nearHealth.Health < nearHealth.MaxHealth);

		// Taken straight from the pool, as a spawner would take it.
		GameObject bomber = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.Enemy, "Bomber");
		bomber.GetComponent<Enemy>().TakeDamage(DamageSystem.DamageType.EMP, 5, 0);
		Game.Run(0.5f);
		Assert.False(bomber.GetComponent<Enemy>().canFire);
		bomber.GetComponent<DeathSystem>().Die();
		Game.Run(1);
		// After its death the same pooled Bomber can fire again, because the EMP ended with it.
		Assert.True(bomber.GetComponent<Enemy>().canFire);

		// The 13th enemy on Hard asks for level 3, worth 90.
		int value = GameObject.FindObjectOfType<EnemySpawner>().RegisterEnemyAndGetItsValue(13);
		Assert.Equal(new[] { 3, 90 }, new[] { GameDifficultyManager.currentDifficultyParam, value });
	}

	// Job 41 on Hestia's first stage on Normal, played as a new player after both tutorials: its weapons are pre-assigned, no
	// loadout menu opens and the spawning starts once: the HUD's count comes (2 and the mothership) and the stage is won once.
	[Fact]
	public void HestiasFirstStageOnNormalStartsItsEnemiesOnce()
	{
		PlanetPlayMenu play = PlanetTests.OpenHestiaStage1("tut101", "tut102");
		int spawned = 0, won = 0;
		// These events are static and are removed in finally, so later tests do not count into
		// these totals.
		Action<GameObject, EnemySpawner> count = (e, s) => spawned++;
		SpawnManager.LevelWon win = () => won++;
		EnemySpawner.enemySpawned += count;
		SpawnManager.levelWon += win;
		try
		{
			play.PlayButtonClick();
			Assert.True(Game.RunUntil(LevelEndTests.PreAssigned));
			TutorialTests.Close("ModuleSwipeCollectTutorial");
			Assert.True(Game.RunUntil(() => spawned > 0, 20));
			Assert.Null(GameObject.Find("UnitSelectMenu"));
			LevelEndTests.StrikeUntil(() => GameObject.FindObjectOfType<LevelWonMenu>() != null);
			// 10 more seconds give a second spawn start or a second win time to show up.
			Game.Run(10);
		}
		finally
		{
			EnemySpawner.enemySpawned -= count;
			SpawnManager.levelWon -= win;
		}
		// 3 spawned is the stage's 2 plus the mothership; there is exactly one win.
		Assert.Equal(new[] { 3, 3, 1 }, new[] { spawned, (int)GameObject.FindObjectOfType<LevelUI>().ProgressSlider.maxValue, won });
		Assert.Empty(Game.Errors);
	}

	// Job 43.
	[Fact]
	public void AWeaponSeesEnemiesUpItsLaneAndShootsThemDown()
	{
		Defend();
		GameObject enemy = null;
		// The assignment inside the lambda keeps the first enemy seen.
		Assert.True(Game.RunUntil(() => (enemy = SpawnManager.CurrentAliveEnemies.FirstOrDefault()) != null, 60));
		Game.Run(0.6f);
		GUIPodScript pod = PodOf(enemy);
		Drag(Slot("Turret"), pod);
		DefenseUnit turret = pod.placedUnit.GetComponent<DefenseUnit>();
		Assert.Equal(new Vector3(pod.transform.position.x, 96, 0), turret.RangeEdge.transform.position);
		Assert.True(turret.enemyInSight);
		// The turret must shoot it down before RunUntil's 30 s run out.
		Assert.True(Game.RunUntil(() => !enemy.activeSelf));
		Assert.Equal(1, Stat("STAT_KILLED_ENEMIES"));
		Assert.Equal(turret.gameObject, pod.placedUnit);
		Assert.Empty(Game.Errors);
	}

	// Job 45: crash damage kills both; the unit's death frees its pod.
	[Fact]
	public void AnEnemyCrashingIntoAWeaponDestroysBothAndFreesThePod()
	{
		Defend();
		GameObject enemy = null;
		// An enemy below y -2.3 is close enough to the pods that it crashes within the 0.5 s run
		// below.
		Assert.True(Game.RunUntil(() => (enemy = SpawnManager.CurrentAliveEnemies.FirstOrDefault(e => e.transform.position.y < -2.3f)) != null, 60));
		GUIPodScript pod = PodOf(enemy);
		Drag(Slot("Turret"), pod);
		Game.Run(0.5f);
		Assert.False(enemy.activeSelf);
		Assert.False(pod.isOccupied);
		// All 5 weapon pods are free again.
		Assert.Equal(5, GM.GetPodAvailCountForPodType(GUIPodScript.PodType.WeaponPod));
		Assert.Equal(new[] { 1, 1 }, new[] { Stat("STAT_KILLED_ENEMIES"), Stat("STAT_LOST_WEAPONS") });
		Assert.Empty(Game.Errors);
	}

	// Boots a player of XP level 12 with the premium pack (given as TempTestAccess does) who has read the weapon tutorials.
	static GeneralHelperMethods Veteran()
	{
		Game.Boot();
		PlayerPrefs.SetInt("WeaponTutorial", 1);
		PlayerPrefs.SetInt("WeaponUpgradeTutorial", 1);
		GeneralHelperMethods helper = GameObject.FindObjectOfType<GeneralHelperMethods>();
		helper.GiveXP(16225);
		helper.GiveVirtualItem(StoreAssets.GO_PREMIUM_ID);
		return helper;
	}

	// Job 45: at XP level 12, a Wormhole sends the first enemy away at its range (no explosion, the level goes on) and leaves
	// after its 7.5 s, freeing its pod; once meteor strikes have cleared the wave, a second Wormhole lets the mothership pass.
	[Fact]
	public void AWormholeSendsEnemiesAwayButNotTheMothershipAndLeavesAfterItsLifeTime()
	{
		Veteran();
		UnitSelectMenu menu = Load(GameManager.GameType.Normal, "HestiaS1", DifficultyLevel.name.Hard);
		Pick(menu, "Wormhole", "Turret");
		menu.LetTheGameBegin();
		GameObject enemy = null;
		Assert.True(Game.RunUntil(() => (enemy = SpawnManager.CurrentAliveEnemies.FirstOrDefault()) != null, 60));
		GUIPodScript pod = Warp(enemy);
		// The enemy is sent away within 7 s of the drag and counted as a kill.
		Assert.True(Game.RunUntil(() => !enemy.activeSelf, 7));
		Assert.Null(GameObject.FindObjectOfType<Explosion>());
		Assert.Equal(1, Stat("STAT_KILLED_ENEMIES"));
		Assert.True(pod.isOccupied && !GM.isLevelEnded);
		// The pod frees within 8 s, covering the rest of the Wormhole's 7.5 s.
		Assert.True(Game.RunUntil(() => !pod.isOccupied, 8));
		StoreInventory.GiveItem(StoreAssets.METEOR_STRIKE_ID, 9);
		Button strike = GameObject.FindObjectOfType<LevelUI>().MeteorStrikeObj.GetComponent<Button>();
		Assert.True(Game.RunUntil(() =>
		{
			// Strikes only before the mothership appears and only when enemies are on the lanes;
			// the loop ends as soon as the mothership is alive.
			if ((enemy = SpawnManager.CurrentAliveEnemies.FirstOrDefault(e => e.GetComponent<Enemy>().isMotherShip)) == null && strike.interactable && SpawnManager.CurrentAliveEnemies.Count > 0) LevelEndTests.CallMeteorStrike(true);
			return enemy != null;
		}, 200));
		pod = Warp(enemy);
		Assert.True(Game.RunUntil(() => !pod.isOccupied, 8));
		// The mothership was not sent away: it is still active and has come further down than y
		// -1.
		Assert.True(enemy.activeSelf && enemy.transform.position.y < -1);
		Assert.Empty(Game.Errors);
	}

	// Drags the Wormhole onto the pod of an enemy about to reach its range.
	static GUIPodScript Warp(GameObject enemy)
	{
		Assert.True(Game.RunUntil(() => enemy.transform.position.y < 0, 60));
		Drag(Slot("Wormhole"), PodOf(enemy));
		Assert.Equal("Wormhole", PodOf(enemy).placedUnit.name);
		return PodOf(enemy);
	}

	// Jobs 43 and 45 on the test stage (XP level 12, premium pack, many enemies): one Gamma-Ray or Sonic shot damages every
	// enemy up its lane, a Rebound shot the nearest three.
	[Fact]
	public void BeamsDamageEveryEnemyOnTheirLineAndAReboundShotThree()
	{
		GeneralHelperMethods helper = Veteran();
		helper.SetECFB("0.2");
		CurrentGame.currentGameType = GameManager.GameType.Normal; // as at launch: LoadTestLevel keeps the last game's type
		helper.LoadTestLevel();
		UnitSelectMenu menu = Menu();
		Pick(menu, "Gamma-Ray Gun", "Sonic Emitter", "Rebound Turret", "Turret");
		menu.LetTheGameBegin();
		// 0 means every enemy counted was hit by the one shot.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { Shot("Rebound Turret", 3), Shot("Gamma-Ray Gun", 2), Shot("Sonic Emitter", 2) });
		Assert.Empty(Game.Errors);
	}

	// Waits for n or more enemies up a lane with a free pod, drags the weapon there (it fires at once) and counts those it left unhurt.
	static int Shot(string weapon, int n)
	{
		GameObject[] lane = null;
		// Enemies between y -2 and 6 are grouped by lane. The first lane with n or more of them
		// and a free pod is taken.
		Assert.True(Game.RunUntil(() => (lane = SpawnManager.CurrentAliveEnemies.Where(e => e.transform.position.y > -2 && e.transform.position.y < 6).GroupBy(e => e.transform.parent.name)
			.Select(g => g.ToArray()).FirstOrDefault(g => g.Length >= n && !PodOf(g[0]).isOccupied)) != null, 120));
		Drag(Slot(weapon), PodOf(lane[0]));
		// Counted with no frame run after the drag, so only a shot fired during placement counts.
		return lane.Count(e => e.activeSelf && e.GetComponent<DefenseSystem>().Health == e.GetComponent<DefenseSystem>().MaxHealth);
	}
}
