/*
 * Drives the planetary-system screens through the running game: choosing a system, viewing its
 * planets, opening a planet's panel, unlocking a planet with coins, and using the stage menus and
 * the play menu. Each test boots the game, reaches a scene through LevelLoader or the game's own
 * handlers, and advances time with Game.Run so transitions finish before it checks live
 * components. Shared helpers load scenes, find slots and menus, tap buttons by invoking their
 * onClick, and capture the scene that was requested without waiting for it to load. Every test
 * ends by asserting that Game.Errors is empty.
 */
using System;
using System.Linq;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Jobs 25-30, 32, 33: planetary systems, planets, stage menus and the play menu.
public class PlanetTests
{
	/// <summary>
	/// Waits until the active scene's name equals the enum member's name, then runs one more second
	/// so the scene's start-up settles before callers look for objects.
	/// </summary>
	static void Load(Constants.GameLevels level)
	{
		Singleton<LevelLoader>.Instance.LoadLevel(level);
		Assert.True(Game.RunUntil(() => Game.Scene == level.ToString()));
		Game.Run(1);
	}

	static PlanetarySlot[] Slots()
	{
		// Checks every object tagged "UI" for a PlanetarySlot and drops those without one;
		// BrowsesThePlanetarySystems asserts the resulting order directly.
		return GameObject.FindGameObjectsWithTag("UI").Select(g => g.GetComponent<PlanetarySlot>()).Where(s => s != null).ToArray();
	}

	/// <summary>
	/// Throws if no slot shows that name, as First does when nothing matches.
	/// </summary>
	static PlanetarySlot Slot(string name) { return Slots().First(s => s.SystemNameText.text == name); }

	/// <summary>
	/// Invokes the listeners directly, so the button's interactable flag is not consulted.
	/// </summary>
	static void Tap(Component c) { c.GetComponent<Button>().onClick.Invoke(); }

	internal static PlanetUI OpenPlanet(string id)
	{
		// The current system is set before the system scene loads; the id passed in must name a
		// planet object in that scene, such as Hestia or Eudora.
		CurrentGame.currentSystemID = "Alpha-R24";
		Load(Constants.GameLevels.Scene_Planetary_System);
		// Calls the planet's click handler directly with a blank event, then runs one second so
		// the PlanetUI panel can open before it is looked up.
		GameObject.Find(id).GetComponent<Planet>().OnPointerClick(new PointerEventData());
		Game.Run(1);
		return GameObject.FindObjectOfType<PlanetUI>();
	}

	internal static StageMenu Menu(string stageName)
	{
		// Matches with Contains because a heading can carry markup, such as the colour tags on a
		// locked stage, and "Stage 1" must still find it.
		return GameObject.FindObjectOfType<PlanetUI>().GetComponentsInChildren<StageMenu>().First(m => m.Heading.text.Contains(stageName));
	}

	// The scene the game asked LevelLoader for (the target scene itself may be another work's).
	static string Requested(Action tap)
	{
		// Keeps only the last scene passed to beforeLevelLoad during the tap, or null if none was
		// requested. The handler is removed in finally so that a throwing tap leaves no listener
		// behind.
		string level = null;
		Action<string> seen = l => level = l;
		LevelLoader.beforeLevelLoad += seen;
		try { tap(); } finally { LevelLoader.beforeLevelLoad -= seen; }
		return level;
	}

	// StoreCanvas is the store's prefab, written apart from this work: while the pool has none, GameManager's
	// use of the pooled store throws inside the call that opens it.
	static void AssertStoreOpens(Action tap, StoreUI.StoreTabs tab)
	{
		tap();
		// Finds the tab of the given type and requires its content to be the active one, so the
		// call must have opened the store on that tab.
		Assert.True(GameObject.FindObjectOfType<StoreUI>().Tabs.Find(t => t.tabType == tab).TabContent.activeSelf);
	}

	static void SetCoins(int coins)
	{
		// Takes away the whole current balance, then gives the amount, so the balance ends at
		// exactly coins. From 0, SetCoins(600) takes 0 and gives 600.
		StoreInventory.TakeItem(StoreAssets.COINS_ITEM_ID, Singleton<ResourceManager>.Instance.Coins);
		StoreInventory.GiveItem(StoreAssets.COINS_ITEM_ID, coins);
	}

	// The locked slot stands at the scroller's x, scaled 1, its neighbours smaller, and only its button is enabled.
	static void AssertLockedOn(string name)
	{
		PlanetarySlot[] slots = Slots();
		int i = Array.FindIndex(slots, s => s.SystemNameText.text == name);
		Assert.Equal(new[] { name }, slots.Where(s => s.GetComponent<Button>().interactable).Select(s => s.SystemNameText.text));
		Assert.Equal(GameObject.FindObjectOfType<PlanetarySlotScroller>().transform.position.x, slots[i].transform.position.x, 1);
		Assert.Equal(1, slots[i].transform.localScale.x, 3);
		// The neighbours are the slots one index on either side of i. With Beta-X9 at index 1,
		// both Alpha-R24 and Gamma-P7 must be scaled between 0.7 and 0.9.
		foreach (PlanetarySlot n in slots.Where((s, j) => Math.Abs(j - i) == 1)) Assert.InRange(n.transform.localScale.x, 0.7f, 0.9f);
	}

	[Fact]
	public void BrowsesThePlanetarySystems()
	{
		Game.Boot();
		CurrentGame.psystemSelectPrompt = 1;
		GameObject.FindObjectOfType<GeneralHelperMethods>().LoadPlanetarySystemSelect();
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System_Select"));
		Game.Run(1);
		Assert.Equal(new[] { "Alpha-R24", "Beta-X9", "Gamma-P7", "Survival-Mode" }, Slots().Select(s => s.SystemNameText.text));
		// The select scene opens with Beta-X9, the second slot, in the centre.
		AssertLockedOn("Beta-X9");

		PlanetarySlotScroller scroller = GameObject.FindObjectOfType<PlanetarySlotScroller>();
		// Three steps right from Beta-X9 end on Survival-Mode, the last of the four slots, so the
		// third step stays there instead of wrapping. Two steps back then return to Beta-X9.
		scroller.MoveToNextSlot();
		scroller.MoveToNextSlot();
		scroller.MoveToNextSlot();
		Game.Run(1);
		AssertLockedOn("Survival-Mode");
		scroller.MoveToPreviousSlot();
		scroller.MoveToPreviousSlot();
		Game.Run(1);
		AssertLockedOn("Beta-X9");

		// A drag of about one slot's width to the left, its handlers called as the event system would.
		GameObject g = scroller.gameObject;
		PointerEventData drag = new PointerEventData { pressPosition = new Vector2(700, 360), position = new Vector2(600, 360), delta = new Vector2(-100, 0) };
		foreach (IBeginDragHandler h in g.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(drag);
		// While a drag is in progress, no slot button is interactable.
		Assert.DoesNotContain(Slots(), s => s.GetComponent<Button>().interactable);
		foreach (IDragHandler h in g.GetComponents<IDragHandler>()) h.OnDrag(drag);
		Game.Run(0.1f);
		foreach (IEndDragHandler h in g.GetComponents<IEndDragHandler>()) h.OnEndDrag(drag);
		Game.Run(1);
		// A leftward drag of 100 pixels moves the lock one slot to the right, from Beta-X9 to
		// Gamma-P7.
		AssertLockedOn("Gamma-P7");

		GameObject.Find("GeneralHelperMethods").GetComponent<GeneralHelperMethods>().LoadMainMenu();
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Main_Menu"));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void OpensASystemOrSurvivalMode()
	{
		Game.Boot();
		CurrentGame.psystemSelectPrompt = 0;
		Load(Constants.GameLevels.Scene_Planetary_System_Select);
		PlanetarySlot beta = Slot("Beta-X9"), gamma = Slot("Gamma-P7");
		// Beta-X9 is locked without the premium badge, and tapping it opens an info panel about
		// gaining XP. Gamma-P7 is locked with the badge, and tapping it opens the store's premium
		// tab while the scene stays the same.
		Assert.True(beta.isLocked && beta.LockObject.activeSelf && !beta.GoPremiumObj.activeSelf);
		Tap(beta);
		UIGenericInfo info = GameObject.FindObjectOfType<UIGenericInfo>();
		Assert.Equal("Ways to gain XP", info.HeadingText.text);

		Assert.True(gamma.isLocked && gamma.LockObject.activeSelf && gamma.GoPremiumObj.activeSelf);
		AssertStoreOpens(() => Tap(gamma), StoreUI.StoreTabs.GoPremium);
		Assert.Equal("Scene_Planetary_System_Select", Game.Scene);

		// Only the request is checked: Survival-Mode asks for its own select scene.
		Assert.Equal("Scene_SurvivalMode_Select", Requested(() => Tap(Slot("Survival-Mode"))));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void ShowsThePlanetarySystem()
	{
		Game.Boot();
		CurrentGame.psystemSelectPrompt = 0;
		Load(Constants.GameLevels.Scene_Planetary_System_Select);
		Tap(Slot("Alpha-R24"));
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System"));
		Game.Run(1);
		// Tapping a slot records its system as the current one before the system scene loads.
		Assert.Equal("Alpha-R24", CurrentGame.currentSystemID);
		Assert.Equal("Alpha-R24", GameObject.Find("PlanetSystemUI").GetComponent<PlanetSystemUI>().PlanetarySystemText.text);
		Assert.Single(GameObject.FindGameObjectsWithTag("Sun"));
		Assert.Single(GameObject.FindGameObjectsWithTag("SpaceScene"));
		Planet[] planets = GameObject.FindGameObjectsWithTag("Planet").Select(g => g.GetComponent<Planet>()).ToArray();
		Assert.Equal(new[] { "Hestia", "Eudora" }, planets.Select(p => p.GetPlanetName()));
		// Each planet lies on its orbit around the origin, with its distance equal to OrbitRadius
		// to three decimal places.
		foreach (Planet p in planets) Assert.Equal(p.OrbitRadius, p.transform.position.magnitude, 3);
		Vector3 a = planets[0].transform.position, b = planets[1].transform.position;
		// This is the angle between the two planets around the vertical axis, taken from their x
		// and z positions; a difference of two Atan2 results lies between -360 and 360.
		float gap = (Mathf.Atan2(b.z, b.x) - Mathf.Atan2(a.z, a.x)) * Mathf.Rad2Deg;
		// Adding 360 and taking the remainder brings the angle into 0 to 360. For example, planets
		// at 170° and -100° give -270, which becomes 90 and passes the 79.9 to 140.1 window.
		Assert.InRange((gap + 360) % 360, 79.9f, 140.1f);
		GameObject.Find("PlanetSystemUI").GetComponent<PlanetSystemUI>().BackButton();
		// The back button leads to the main menu; RunUntil is given a limit of 30 here.
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Main_Menu", 30));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void FullscreenFreeLook()
	{
		Game.Boot();
		CurrentGame.currentSystemID = "Alpha-R24";
		Load(Constants.GameLevels.Scene_Planetary_System);
		PlanetSystemUI ui = GameObject.Find("PlanetSystemUI").GetComponent<PlanetSystemUI>();
		CanvasGroup cg = ui.GetComponent<CanvasGroup>();
		Toggle toggle = GameObject.Find("Fullscreen").GetComponent<Toggle>();
		Sprite icon = ui.FullscreenButtonImage.sprite;
		// Runs the same three steps each time: set the toggle's state, call FullscreenView, then
		// update the button sprite.
		Action<bool> set = on => { toggle.isOn = on; ui.FullscreenView(toggle); ui.ChangeFullscreenButtonSprite(toggle); };

		set(true);
		// Fullscreen hides the system UI, stops it from taking raycasts, shows the touch-control
		// canvas and changes the button to a back arrow.
		Game.Run(1);
		Assert.True(cg.alpha == 0 && !cg.blocksRaycasts && ui.touchControlCanvas.activeSelf);
		Assert.Equal("arrow_back", ui.FullscreenButtonImage.sprite.name);
		Transform cam = Camera.main.transform;
		Vector3 before = cam.position;
		UITouchControl touch = ui.touchControlCanvas.GetComponent<UITouchControl>();
		touch.OnBeginDrag(new PointerEventData());
		touch.OnDrag(new PointerEventData { delta = new Vector2(200, 0) });
		Assert.NotEqual(before, cam.position);
		// A horizontal drag moves the camera but keeps its distance from the vertical axis through
		// the origin, so the view orbits the system rather than panning across it.
		Assert.Equal(new Vector2(before.x, before.z).magnitude, new Vector2(cam.position.x, cam.position.z).magnitude, 3);

		set(false);
		// Switching off, on and off with only 0.1 seconds between interrupts each transition;
		// after a full second, the windowed state and the original sprite must be back.
		Game.Run(0.1f);
		set(true);
		Game.Run(0.1f);
		set(false);
		Game.Run(1);
		Assert.True(cg.alpha == 1 && cg.blocksRaycasts && !ui.touchControlCanvas.activeSelf);
		Assert.Same(icon, ui.FullscreenButtonImage.sprite);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void OpensAPlanetsPanel()
	{
		Game.Boot();
		PlanetUI ui = OpenPlanet("Hestia");
		// Hestia opens with no unlock button, scanning allowed and three stage menus built.
		Assert.Equal(MyUniverse.Planets.Hestia, CurrentGame.currentPlanet);
		Assert.Equal("Hestia", ui.PlanetNameText.text);
		Assert.Equal("Easy", ui.PlanetDifficultyText.text);
		Assert.False(ui.UnlockButtonObj.activeSelf);
		Assert.True(ui.ScanButton.interactable);
		Assert.Equal(3, ui.GetComponentsInChildren<StageMenu>().Length);
		CanvasGroup systemUI = GameObject.Find("PlanetSystemUI").GetComponent<CanvasGroup>();
		// While the panel is open, the system UI is hidden and ignores raycasts. Exiting restores
		// both and leaves no active StageMenu.
		Assert.True(systemUI.alpha == 0 && !systemUI.blocksRaycasts);

		ui.ExitPlanetUI();
		Game.Run(1);
		Assert.False(ui.gameObject.activeInHierarchy);
		Assert.Null(GameObject.FindObjectOfType<StageMenu>());
		Assert.True(systemUI.alpha == 1 && systemUI.blocksRaycasts);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void UnlocksAPlanetWithCoins()
	{
		Game.Boot();
		SetCoins(600);
		PlanetUI ui = OpenPlanet("Eudora");
		// Eudora starts locked: the unlock button is shown, scanning is disabled, there are no
		// stage menus, and the price reads 500.
		Assert.True(ui.UnlockButtonObj.activeSelf);
		Assert.False(ui.ScanButton.interactable);
		Assert.Empty(ui.GetComponentsInChildren<StageMenu>());
		Assert.Equal("500", ui.PlanetUnlockValueText.text);

		ui.CheckUnlockPlanet();
		Game.Run(1);
		// 600 minus 500 leaves 100 coins; the unlocked planet gains two stage menus, and the
		// unlock statistic counts one.
		Assert.Equal(100, Singleton<ResourceManager>.Instance.Coins);
		Assert.False(ui.UnlockButtonObj.activeSelf);
		Assert.Equal(2, ui.GetComponentsInChildren<StageMenu>().Length);
		Assert.Equal(1, Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLANETS_UNLOCKED"));
		Assert.Equal("Planet Unlocked:Eudora", GameObject.FindObjectOfType<UIInfoNotification>().infoText.text);
		Assert.Empty(Game.Errors);

		// Rebooting on the existing save reads back both the unlock and the balance, so both were
		// saved.
		Game.Boot(freshSave: false);
		Assert.True(Singleton<GameDataManager>.Instance.GetPlanetUnLockStatus("Eudora"));
		Assert.Equal(100, Singleton<ResourceManager>.Instance.Coins);
	}

	[Fact]
	public void StageMenusShowLocksAndMedals()
	{
		Game.Boot();
		// Clearing tut101 on Normal gives it a silver Normal medal, and tut102 shows the new-level
		// marker with a black medal. Stage 1 stays locked, with the lock icon in all three medal
		// slots.
		Singleton<GameDataManager>.Instance.SetStageStatus("tut101", "Hestia", DifficultyLevel.name.Normal, true);
		OpenPlanet("Hestia");
		StageMenu done = Menu("Tutorial 1"), next = Menu("Tutorial 2"), locked = Menu("Stage 1");
		Assert.True(done.NormalMedal.color == Color.white && done.NormalMedal.sprite.name == "UIMedalSilver");
		Assert.False(done.HardMedal.gameObject.activeSelf || done.NewLevelIndicator.activeSelf);
		Assert.True(next.NewLevelIndicator.activeSelf && next.NormalMedal.color == Color.black);
		Assert.Equal("<color=green>Stage 1</color>", locked.Heading.text);
		Assert.All(new[] { locked.NormalMedal, locked.HardMedal, locked.InsaneMedal }, m => Assert.Same(locked.LockIcon, m.sprite));
		Game.Run(1.5f);
		Assert.NotNull(GameObject.Find("UITutorialHand"));

		// Opening a locked stage's play menu shows why the stage is locked and disables play.
		locked.LoadPlanetPlayMenu();
		PlanetPlayMenu play = GameObject.FindObjectOfType<PlanetPlayMenu>();
		Assert.Equal("Complete the previous level to unlock this level", play.MessageText.text);
		Assert.False(play.PlayButton.interactable);

		// For tut102, the same call asks for the main level scene straight away and sets the
		// stage, its first properties and Normal difficulty.
		Assert.Equal("Scene_Main_Level", Requested(next.LoadPlanetPlayMenu));
		Assert.Equal("tut102", CurrentGame.currentStage.ID);
		Assert.Same(CurrentGame.currentStage.stageProperties[0], CurrentGame.currentStageProps);
		Assert.Equal(DifficultyLevel.name.Normal, CurrentGame.currentDifficultyChosen);
		Assert.Empty(Game.Errors);
	}

	static string[] Rewards(PlanetPlayMenu play)
	{
		// Returns the reward amounts in the order the cards sit under the container.
		return play.RewardsContainer.GetComponentsInChildren<RewardCard>().Select(c => c.AmountText.text).ToArray();
	}

	/// <summary>
	/// Each stage listed is marked cleared on Normal before the planet opens, so Stage 1's lock
	/// state and rewards depend on what the caller passes.
	/// </summary>
	internal static PlanetPlayMenu OpenHestiaStage1(params string[] doneOnNormal)
	{
		Game.Boot();
		foreach (string stage in doneOnNormal) Singleton<GameDataManager>.Instance.SetStageStatus(stage, "Hestia", DifficultyLevel.name.Normal, true);
		OpenPlanet("Hestia");
		Menu("Stage 1").LoadPlanetPlayMenu();
		return GameObject.FindObjectOfType<PlanetPlayMenu>();
	}

	[Fact]
	public void ChoosesDifficultyPreviewsRewardsAndPlays()
	{
		// With both tutorials cleared, Stage 1 opens on Normal with three rewards and play
		// enabled.
		PlanetPlayMenu play = OpenHestiaStage1("tut101", "tut102");
		DifficultyChooser dc = play.ChooseDifficultyGO.GetComponent<DifficultyChooser>();
		Assert.Equal("Hestia", play.PlanetName.text);
		Assert.Equal("Low(30)", play.Crystals.text);
		Assert.Equal("Normal", dc.DifficultyText.text);
		Assert.Equal(new[] { "75", "20", "1" }, Rewards(play));
		Assert.True(play.PlayButton.interactable);

		dc.OpenCloseDropDown();
		Assert.True(dc.DropDownList.activeSelf);
		dc.SelectedDifficulty(dc.DropDownList.transform.Find("Hard").gameObject);
		Assert.False(dc.DropDownList.activeSelf);
		// Hard requires Normal to be cleared and shows four rewards, and Extreme requires Hard.
		// The chosen difficulty is still written into currentStageProps while play stays disabled.
		Assert.Equal("Complete this level in Normal to unlock this difficulty", play.MessageText.text);
		Assert.False(play.PlayButton.interactable);
		Assert.Equal(new[] { "100", "30", "1", "1" }, Rewards(play));
		dc.SelectedDifficulty(dc.DropDownList.transform.Find("Extreme").gameObject);
		Assert.Equal("Complete this level in Hard to unlock this difficulty", play.MessageText.text);
		Assert.Equal(DifficultyLevel.name.Extreme, CurrentGame.currentStageProps.difficulty);

		dc.SelectedDifficulty(dc.DropDownList.transform.Find("Normal").gameObject);
		// Back on Normal, the upgrade button opens the store's weapons tab, and play asks for the
		// main level with Stage 1's Normal settings.
		AssertStoreOpens(play.OpenUpgradeMenu, StoreUI.StoreTabs.Weapons);
		Assert.Equal("Scene_Main_Level", Requested(play.PlayButtonClick));
		Assert.Equal("HestiaS1", CurrentGame.currentStage.ID);
		Assert.Equal(DifficultyLevel.name.Normal, CurrentGame.currentDifficultyChosen);
		Assert.Equal(300, CurrentGame.currentStageProps.startingCrystals);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void ReplayRewardsAndUnlockedDifficulties()
	{
		PlanetPlayMenu play = OpenHestiaStage1("tut101", "tut102", "HestiaS1");
		DifficultyChooser dc = play.ChooseDifficultyGO.GetComponent<DifficultyChooser>();
		// Once Stage 1 itself is cleared on Normal, its rewards drop to two cards and Hard opens
		// with no message, while Extreme stays closed.
		Assert.Equal(new[] { "37", "2" }, Rewards(play));
		dc.SelectedDifficulty(dc.DropDownList.transform.Find("Hard").gameObject);
		Assert.True(play.PlayButton.interactable);
		Assert.Equal("", play.MessageText.text);
		dc.SelectedDifficulty(dc.DropDownList.transform.Find("Extreme").gameObject);
		Assert.False(play.PlayButton.interactable);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void NotEnoughCoinsLeavesThePlanetLocked()
	{
		Game.Boot();
		SetCoins(100);
		PlanetUI ui = OpenPlanet("Eudora");
		// 100 coins is below Eudora's price of 500: the store opens on its main tab with a pop-up,
		// and neither the balance nor the lock changes.
		AssertStoreOpens(ui.CheckUnlockPlanet, StoreUI.StoreTabs.Store);
		Assert.Equal("Not enough Coins!", GameObject.FindObjectOfType<PopUpHelper>().InfoText.text);
		Assert.Equal(100, Singleton<ResourceManager>.Instance.Coins);
		Assert.False(Singleton<GameDataManager>.Instance.GetPlanetUnLockStatus("Eudora"));
		Assert.True(ui.UnlockButtonObj.activeSelf);
		Assert.Empty(Game.Errors);
	}
}
