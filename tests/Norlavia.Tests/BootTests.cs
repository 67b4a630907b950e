/*
 * Boot-level tests that drive the game through the Game harness. Each test starts with Game.Boot,
 * advances simulated time with Game.Run or Game.RunUntil, then inspects the singletons, the save
 * file under Game.DataPath, and the captured Game.Logs and Game.Errors. Game.Boot(freshSave:
 * false) reboots but keeps the save left by the previous boot, which is how the save test carries
 * progress from one boot to the next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootsFromTheLogoThroughEveryManagerToTheMainMenu()
	{
		Game.Boot();
		Assert.Equal("Scene_Main_Menu", Game.Scene);
		// A count of exactly 1 after this boot relies on each Game.Boot starting from empty
		// PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("BootUpCount", 0));
		Assert.True(File.Exists(Path.Combine(Game.DataPath, "PData.pds")));
		Assert.True(Singleton<Soomla.Store.norlavia.Store>.Instance.storeInitialized);
		Assert.True(Singleton<ProgressionManager>.Instance.initialized);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void CataloguesAreReadFromTheData()
	{
		Game.Boot();
		PlanetSystemDetails systems = Singleton<PlanetSystemDetails>.Instance;
		Assert.Equal(new[] { "Alpha-R24", "Beta-X9", "Gamma-P7" }, systems.PlanetarySystems.Select(s => s.ID));
		Assert.Equal(3, systems.GetPlanetStage("HestiaS1").stageProperties.Count);
		Assert.True(systems.GetPlanetStage("tut101").isSingleDifficulty);
		// Unknown ids such as "nope" are expected to give null rather than throw, here and in the
		// unit and universe lookups below.
		Assert.Null(systems.GetPlanetarySystemForStageID("nope"));
		Assert.Equal(14, Singleton<UnitDetails>.Instance.GetAllUnits().Count);
		Assert.Null(Singleton<UnitDetails>.Instance.GetUnitWeapon("nope"));
		Assert.NotNull(Singleton<EnemyDetails>.Instance.SM_GetEnemyForLevel(39));
		// SM_GetEnemyForLevel(39) must still find an enemy, while GetValueForEnemyLevel(42) must
		// give 0 rather than throw.
		Assert.Equal(0, Singleton<EnemyDetails>.Instance.GetValueForEnemyLevel(42));
		Assert.Null(Singleton<UniverseInfo>.Instance.GetInfo("nope"));
		Assert.NotEmpty(Singleton<RewardSystem>.Instance.GetRewardsForLevel("HestiaS1", DifficultyLevel.name.Hard));
	}

	[Fact]
	public void ProgressIsSavedLoadedAndACorruptSaveIsReplaced()
	{
		Game.Boot();
		Singleton<GameDataManager>.Instance.SetStageStatus("tut101", "Hestia", DifficultyLevel.name.Normal, true);
		// Rebooting without a fresh save must read back the stage marked complete just above.
		Game.Boot(freshSave: false);
		Assert.True(Singleton<GameDataManager>.Instance.GetStageCompletionStatus("tut101", DifficultyLevel.name.Normal));

		File.WriteAllText(Path.Combine(Game.DataPath, "PData.pds"), "not a save");
		// The unreadable file must be reported in the log, and progress must start over.
		Game.Boot(freshSave: false);
		Assert.Contains(Game.Logs, l => l.StartsWith("Error loading save file!"));
		Assert.False(Singleton<GameDataManager>.Instance.GetStageCompletionStatus("tut101", DifficultyLevel.name.Normal));
		// No error on this boot shows that the corrupt file was replaced by a readable save.
		Game.Boot(freshSave: false);
		Assert.DoesNotContain(Game.Logs, l => l.StartsWith("Error loading save file!"));
	}

	[Fact]
	public void LevelLoaderChangesSceneBehindTheLoadingScreenAndReturnsPooledObjects()
	{
		Game.Boot();
		GameObject menu = GameObject.Find("MainMenu");
		GameObject popUp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PopUpInfo");
		LevelLoading loading = Object.FindObjectOfType<LevelLoading>();
		// Time is frozen first, so the check below shows that LoadLevel sets the time scale back
		// to 1.
		Time.timeScale = 0;

		Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Splash_Screen);
		Game.Run(1);
		Assert.True(menu != null && Time.timeScale == 1);

		Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Menu);
		Game.Run(0.25f);
		// A quarter second in, the loading screen must be showing while the scene changes behind
		// it.
		Assert.True(loading.gameObject.activeSelf);
		Assert.True(Game.RunUntil(() => menu == null && !loading.gameObject.activeSelf));
		Assert.NotNull(GameObject.Find("MainMenu"));
		// The pop-up taken from the pool before the change must have been returned, so it is now
		// inactive.
		Assert.False(popUp.activeSelf);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void PoolHandsOutAndTakesBackItsItems()
	{
		Game.Boot();
		GeneralPool pool = Singleton<GeneralPool>.Instance;
		GameObject popUp = pool.getItemFromPool("UI", "LevelUpMenu");
		Assert.True(popUp.activeInHierarchy);
		// While the only LevelUpMenu is handed out, a second request gives null.
		Assert.Null(pool.getItemFromPool("UI", "LevelUpMenu"));
		pool.returnItemToPool(popUp);
		// A second return of the same item must not break the pool: the next request still hands
		// back this very object.
		pool.returnItemToPool(popUp);
		Game.Run(1);
		Assert.False(popUp.activeSelf);
		Assert.Same(popUp, pool.getItemFromPool("UI", "LevelUpMenu"));
		// An unknown tag or item name gives null and logs which of the two was missing.
		Assert.Null(pool.getItemFromPool("Nope", "LevelUpMenu"));
		Assert.Null(pool.getItemFromPool("UI", "Nope"));
		Assert.Contains("Tag Name does not exist", Game.Logs);
		Assert.Contains("Item Name does not exist", Game.Logs);

		// The loading canvas, once closed, is not taken back from its next user by another close.
		UISystem ui = Singleton<UISystem>.Instance;
		ui.ShowGenericLoading();
		ui.CloseGenericLoading();
		// The wait lets the first close finish before the canvas is handed out again.
		Game.Run(1);
		GameObject scanLoading = pool.getItemFromPool("UI", "GenericLoadingCanvas");
		ui.CloseGenericLoading();
		Game.Run(1);
		Assert.True(scanLoading.activeSelf);
	}

	[Fact]
	public void SoundEffectsPlayOnPooledSourcesAndTheMenuMusicLoops()
	{
		Game.Boot();
		AudioManager audio = Singleton<AudioManager>.Instance;
		// Right after boot, the menu music is already playing on one of the manager's own sources.
		Assert.Contains(audio.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "MainMenu");
		AudioSource sfx = audio.PlayAudioClip("ui_select");
		Assert.True(sfx.isPlaying && audio.playingSources.Contains(sfx));
		// Two ads shown before one is closed pause twice and resume once.
		audio.PauseAllAudio();
		audio.PauseAllAudio();
		audio.ResumeAllAudio();
		Game.Run(2);
		Assert.False(sfx.isPlaying);
		Assert.Contains(sfx, audio.audioSourcePool);
		// A clip name that does not load gives null instead of a source.
		Assert.Null(audio.PlayAudioClip("missing"));

		// Sources made once the pool is used up are tracked as the pooled ones; a caller's own source stays its own.
		Assert.All(Enumerable.Range(0, 7).Select(i => audio.PlayAudioClip("ui_select")).ToList(), s => Assert.Contains(s, audio.playingSources));
		AudioSource own = new GameObject("Radio").AddComponent<AudioSource>();
		own.clip = Resources.Load<AudioClip>("Audio/Effects/ui_select");
		// After a caller's own source has played and ended, it must keep its clip and must not
		// have joined the manager's pool.
		audio.PlayAudioSource(own);
		Game.Run(2);
		Assert.True(own.clip != null && !audio.audioSourcePool.Contains(own));

		// A playlist asked for while the last one fades out is the one heard, alone, and stopping the music stops it all.
		GameManager game = Singleton<GameManager>.Instance;
		audio.PlayPlayList(game.CapturePlanetPlaylist, 1, true, false);
		Game.Run(0.1f);
		audio.PlayPlayList(game.MotherShipPlaylist, 1, true, false);
		Game.Run(1);
		Assert.Equal(new[] { "MotherShip" }, audio.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
		// StopMusic takes a callback, here an empty one; three seconds later, no source on the
		// manager may still be playing.
		audio.StopMusic(() => { });
		Game.Run(3);
		Assert.DoesNotContain(audio.GetComponents<AudioSource>(), s => s.isPlaying);
		Assert.Empty(Game.Errors);
	}
}
