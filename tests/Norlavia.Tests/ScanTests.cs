/*
 * Exercises the capture-planet memory game, scanning a planet for coins, and editor-time
 * generation of resource points, all on Hestia in Alpha-R24. OpenPlanet marks both tutorials as
 * seen, loads the system and clicks the planet; OpenCapture and EnterScanMode then open their
 * panels from there. Sound checks count the AudioManager's sources playing a named clip, so a
 * refused tap shows up as one more source playing "ui_deny".
 */
using System.Linq;
using System.Reflection;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Jobs 31, 34, 35: the capture-planet memory game, scanning a planet for coins, the resource-point generator.
public class ScanTests
{
	// The tutorial panels (job 60) pause the game until closed: this player has seen them.
	static Planet OpenPlanet(string id)
	{
		PlayerPrefs.SetInt("PlanetScanTutorial", 1);
		PlayerPrefs.SetInt("CapturePlanetGameTutorial", 1);
		CurrentGame.currentSystemID = "Alpha-R24";
		Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System);
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System"));
		Game.Run(1);
		Planet planet = GameObject.Find(id).GetComponent<Planet>();
		planet.OnPointerClick(new PointerEventData());
		Game.Run(1);
		return planet;
	}

	static int Playing(string clip)
	{
		// A clip still playing from an earlier tap is also counted, which is why Denied compares
		// the count before and after the tap.
		return Singleton<AudioManager>.Instance.GetComponents<AudioSource>().Count(s => s.isPlaying && s.clip.name == clip);
	}

	// Taps a tile; returns whether the game refused it (the "ui_deny" sound).
	static bool Denied(CapturePlanetTile tile)
	{
		int before = Playing("ui_deny");
		tile.ClickTile();
		return Playing("ui_deny") > before;
	}

	static CapturePlanet OpenCapture()
	{
		OpenPlanet("Hestia");
		Object.FindObjectOfType<GeneralHelperMethods>().OpenCapturePlanetMiniGame();
		Game.Run(1);
		return Object.FindObjectOfType<CapturePlanet>();
	}

	static CapturePlanetTile[] Pair(CapturePlanet game, int n)
	{
		// Takes the distinct icon names in tile order and picks the nth; the pair is every tile
		// with that icon, which is two tiles in an eight-tile game.
		string icon = game.Tiles.Select(t => t.TileIcon.sprite.name).Distinct().ElementAt(n);
		return game.Tiles.Where(t => t.TileIcon.sprite.name == icon).ToArray();
	}

	[Fact]
	public void CapturesAPlanetByMatchingAllPairs()
	{
		Game.Boot();
		CapturePlanet game = OpenCapture();
		Assert.Equal(8, game.Tiles.Count(t => t.gameObject.activeSelf));
		// Taps are refused before StartGame is called.
		Assert.True(Denied(game.Tiles[0]));
		game.StartGame();
		Game.Run(0.5f);
		Assert.Equal(1, Playing("CapturePlanet"));
		CapturePlanetTile[] a = Pair(game, 0), b = Pair(game, 1);
		Assert.False(Denied(a[0]));
		// A face-up tile cannot be tapped again. With a[0] and b[0] face up and unmatched, a third
		// tile is refused, and one second later both are covered again.
		Assert.True(Denied(a[0]));
		Assert.False(Denied(b[0]));
		Assert.True(Denied(b[1]));
		Game.Run(1);
		Assert.True(a[0].TileCover.enabled && b[0].TileCover.enabled);
		// Tapping both tiles of each pair in turn matches all four pairs.
		for (int n = 0; n < 4; n++) foreach (CapturePlanetTile t in Pair(game, n)) t.ClickTile();
		Assert.All(game.Tiles, t => Assert.True(t.MatchedIndicator.enabled));
		Assert.True(Denied(a[0]));
		Assert.Equal(1, Singleton<GameStatistics>.Instance.GetStatValue(GameStatistics.PLANETS_CAPTURED));
		// The run took under two seconds and is recorded as the best time; the capture is set in
		// the save built from the current state.
		Assert.InRange(Singleton<GameStatistics>.Instance.GetStatValue(GameStatistics.BEST_CAPTURE_PLANET_TIME), 0, 2);
		Assert.True(Singleton<GameDataManager>.Instance.CreateNewSaveFromCurrent().PlanetsDataList.Single(p => p.planetID == "Hestia").isCaptured);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void TimeOutShowsTheTilesAndCapturesNothing()
	{
		Game.Boot();
		CapturePlanet game = OpenCapture();
		game.StartGame();
		CapturePlanetTile[] a = Pair(game, 0);
		a[0].ClickTile();
		// Running 62 seconds takes the game past its timer, which stops at "0"; every tile is
		// uncovered and further taps are refused.
		Game.Run(62);
		Assert.Equal("0", game.TimerText.text);
		Assert.All(game.Tiles, t => Assert.False(t.TileCover.enabled));
		Assert.True(Denied(a[1]));
		Assert.False(a[1].MatchedIndicator.enabled);
		Assert.Equal(0, Singleton<GameStatistics>.Instance.GetStatValue(GameStatistics.PLANETS_CAPTURED));
		game.CloseCapturePlanet();
		Game.Run(1);
		Assert.False(game.gameObject.activeSelf);
		// Closing the game brings back one of the system's music tracks.
		Assert.Equal(1, Playing("PlanetarySystem") + Playing("PlanetarySystem2"));
		Assert.Empty(Game.Errors);
	}

	static Text Count(PlanetScanningScript scan, string id) { return scan.transform.Find(id + "/Count").GetComponent<Text>(); }

	static PlanetScanningScript EnterScanMode()
	{
		Object.FindObjectOfType<PlanetUI>().EnterScanMode();
		Game.Run(1);
		return Object.FindObjectOfType<PlanetScanningScript>();
	}

	static void TapPlanet(Planet planet, Vector3 offset)
	{
		// Only the raycast's world position is set, at the planet's centre plus the offset.
		planet.OnPointerClick(new PointerEventData { pointerCurrentRaycast = new RaycastResult { worldPosition = planet.transform.position + offset } });
	}

	static void TapSlot(PlanetScanningScript scan, string id)
	{
		GameObject slot = scan.transform.Find(id).gameObject;
		// Calls pointer down, then pointer up, then every click handler on the slot.
		slot.GetComponent<UIUnitSlot>().OnPointerDown(new PointerEventData());
		slot.GetComponent<UIUnitSlot>().OnPointerUp(new PointerEventData());
		foreach (IPointerClickHandler h in slot.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
	}

	[Fact]
	public void ScansAPlanetForCoins()
	{
		Game.Boot();
		// One large scanner is given before the planet opens, so its slot count shows 1.
		StoreInventory.GiveItem(StoreAssets.SCANNER_LARGE_ID, 1);
		Planet planet = OpenPlanet("Hestia");
		PlanetScanningScript scan = EnterScanMode();
		Assert.Equal("Hestia", scan.PlanetNameText.text);
		Assert.Equal("Low", scan.DensityText.text);
		Assert.Equal(400, scan.ResourcesLeftSlider.value);
		Assert.Equal("1", Count(scan, "scanner_large").text);

		TapSlot(scan, "scanner_large");
		// The large scanner collects 300 coins from Hestia's 400, leaving 100 and turning the
		// slider yellow; the scanner balance drops to 0.
		TapPlanet(planet, new Vector3(1, 0, 0));
		Game.Run(1.5f);
		Assert.Equal(300, Singleton<ResourceManager>.Instance.Coins);
		Assert.Equal("+ 300", Object.FindObjectOfType<UIInfoNotification>().infoText.text);
		Assert.Equal("300", scan.ScannerCollectedText.text);
		Assert.True(scan.UIScannerDetails.activeSelf);
		Assert.Equal(100, scan.ResourcesLeftSlider.value);
		Assert.Equal(Color.yellow, scan.SliderImage.color);
		Assert.Equal(0, StoreInventory.GetItemBalance(StoreAssets.SCANNER_LARGE_ID));
		Assert.Equal("0", Count(scan, "scanner_large").text);
		Assert.Equal(1, Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLANET_SCAN_COUNT"));
		Assert.Empty(Game.Errors);

		// After the reboot, the remaining 100 and the placed scanner are restored; tapping the
		// scanner shows its 300 again without adding coins.
		Game.Boot(freshSave: false);
		planet = OpenPlanet("Hestia");
		scan = EnterScanMode();
		Assert.Equal(100, scan.ResourcesLeftSlider.value);
		Transform placed = planet.ScannersParent.transform.GetChild(0);
		Assert.Equal("scanner_large", placed.name);
		placed.GetComponent<ResourceScanner>().OnPointerClick(new PointerEventData());
		Assert.Equal("300", scan.ScannerCollectedText.text);
		Assert.Equal(300, Singleton<ResourceManager>.Instance.Coins);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void LockedSlotsEmptyTapsAndCloseDuringAScan()
	{
		Game.Boot();
		Planet planet = OpenPlanet("Hestia");
		PlanetScanningScript scan = EnterScanMode();
		Button small = scan.transform.Find("scanner_small").GetComponent<Button>();
		// With no small scanner owned, its slot is disabled. Tapping it selects nothing, plays the
		// deny sound and opens the store on the scanners tab.
		Assert.False(small.interactable);
		int denied = Playing("ui_deny");
		TapSlot(scan, "scanner_small");
		Assert.Null(Singleton<GameManager>.Instance.constants.currentSelectedUnitObject);
		Assert.True(Playing("ui_deny") > denied);
		Assert.True(Object.FindObjectOfType<StoreUI>().Tabs.Find(t => t.tabType == StoreUI.StoreTabs.Scanners).TabContent.activeSelf);

		// A tap on the planet with nothing selected gains no coins and places no scanner.
		TapPlanet(planet, Vector3.right);
		Game.Run(1.5f);
		Assert.Equal(0, Singleton<ResourceManager>.Instance.Coins);
		Assert.Empty(Singleton<GameDataManager>.Instance.GetAllScannersFor("Hestia"));

		StoreInventory.GiveItem(StoreAssets.SCANNER_SMALL_ID, 1);
		// Giving one small scanner makes the slot interactable at once, with a count of 1.
		Assert.True(small.interactable);
		Assert.Equal("1", Count(scan, "scanner_small").text);
		TapSlot(scan, "scanner_small");
		TapPlanet(planet, Vector3.right);
		// Closing while a scan runs leaves the panel open. Once the scan has paid 100 coins, a
		// second close hides the panel, shows the planet panel again, and clears the planet's
		// first-scan flag.
		scan.CloseScanner();
		Assert.True(scan.gameObject.activeSelf);
		Game.Run(1.5f);
		Assert.Equal(100, Singleton<ResourceManager>.Instance.Coins);
		scan.CloseScanner();
		Game.Run(1);
		Assert.False(scan.gameObject.activeSelf);
		Assert.Equal(1, Object.FindObjectOfType<PlanetUI>().GetComponent<CanvasGroup>().alpha);
		Assert.False(planet.ScanModeFirstTime);
		Assert.Empty(Game.Errors);
	}

	// The editor runs the inspector's "Create Points" on a planet placed at the origin.
	[Fact]
	public void GeneratesAPlanetsResourcePoints()
	{
		Game.Boot();
		OpenPlanet("Hestia");
		// A new Hestia prefab instance is made separately from the scene's planet. Its "Create
		// Points" method is private, so reflection finds it by its ContextMenu label and calls it.
		GenerateResourcePoints gen = Object.Instantiate(Resources.Load<GameObject>("Prefabs/_Planets/Hestia")).GetComponent<GenerateResourcePoints>();
		MethodInfo create = typeof(GenerateResourcePoints).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
			.Single(m => m.GetCustomAttribute<ContextMenu>() != null && m.GetCustomAttribute<ContextMenu>().menuItem == "Create Points");
		create.Invoke(gen, null);
		// With the prefab's own settings, the total generated stays 0 and four PlanetResource
		// children are present.
		Assert.Equal(0, gen.totalResourcesGenerated);
		Assert.Equal(4, gen.GetComponentsInChildren<PlanetResource>().Length);

		gen.count = 100;
		gen.resMin = 50;
		gen.resMax = 150;
		gen.planetScaleHalf = 2;
		create.Invoke(gen, null);
		// The four resources already present come first among the children, so skipping them
		// leaves the hundred just made.
		PlanetResource[] made = gen.GetComponentsInChildren<PlanetResource>().Skip(4).ToArray();
		Assert.Equal(100, made.Length);
		// The planet's initial resources equal the sum of the new values, and the values are not
		// all the same.
		Assert.Equal(made.Sum(r => r.ResourceValue), gen.GetComponent<Planet>().GetInitialResources());
		Assert.True(made.Select(r => r.ResourceValue).Distinct().Count() > 1);
		Assert.All(made, r =>
		{
			Assert.InRange(r.ResourceValue, 50, 150);
			Assert.Equal(11, r.gameObject.layer);
			// Each point sits at planetScaleHalf, here 2, from the centre, with its up axis
			// pointing outward: the dot product of up with the unit position is 1.
			Assert.Equal(2, r.transform.localPosition.magnitude, 3);
			Assert.Equal(1, Vector3.Dot(r.transform.up, r.transform.localPosition / 2), 3);
		});
		Vector3 mean = made.Aggregate(Vector3.zero, (sum, r) => sum + r.transform.localPosition) / 100;
		// The points are spread around the sphere, so their mean position stays within 0.1 of the
		// centre.
		Assert.True(mean.magnitude < 0.1f);
		Assert.Empty(Game.Errors);
	}
}
