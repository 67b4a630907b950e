/*
 * Boots the game through Game.Boot and drives the main-menu features (pop-ups, notifications, rate
 * prompt, ads, settings, Google Play, cloud save, quit, Christmas hat, continue) by calling the
 * same button handlers the UI calls, advancing frames with Game.Run or Game.RunUntil before each
 * check. Every test starts from a fresh save in a new temp folder, while Boot(false) reboots on
 * the same data path so saved PlayerPrefs and progress carry over. The helpers look objects up
 * again on each call, so their results refer to whatever scene is active at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ChartboostSDK;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using Xunit;
using Levels = Constants.GameLevels;

public class MenuTests
{
	/// <summary>
	/// Returns the GeneralHelperMethods of the currently loaded scene, so after a scene change it
	/// yields the new scene's instance; keeping one across GoTo would point at a destroyed object.
	/// </summary>
	static GeneralHelperMethods Buttons { get { return UnityEngine.Object.FindObjectOfType<GeneralHelperMethods>(); } }
	static UISystem UI { get { return Singleton<UISystem>.Instance; } }

	/// <summary>
	/// GameObject.Find sees only active objects and returns null otherwise, so this throws when the
	/// object is hidden; checks for absence call GameObject.Find and Assert.Null instead.
	/// </summary>
	static T Shown<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	static string Notification { get { return Shown<UIInfoNotification>("UIInfoNotification").infoText.text; } }

	/// <summary>
	/// Waits up to RunUntil's 30 s default for the scene name to equal the enum's name, then one
	/// more second of frames before the test looks at the new scene.
	/// </summary>
	static void GoTo(Levels level)
	{
		Singleton<LevelLoader>.Instance.LoadLevel(level);
		Assert.True(Game.RunUntil(() => Game.Scene == level.ToString()));
		Game.Run(1);
	}

	/// <summary>
	/// Only messages logged while the action runs are collected, and the handler is removed
	/// afterwards so later logs don't reach the list.
	/// </summary>
	static List<string> LogOf(Action action)
	{
		List<string> log = new List<string>();
		Application.LogCallback add = (text, stack, type) => log.Add(text);
		Application.logMessageReceived += add;
		action();
		Application.logMessageReceived -= add;
		return log;
	}

	[Fact]
	public void PopUpsAndQueuedNotifications()
	{
		Game.Boot();
		bool? answer = null;
		// The callback gets the user's answer, so Cancel should leave it false rather than null.
		UI.OpenPopUpConfirm("Sure?", "T", ok => answer = ok);
		PopUpHelper popUp = Shown<PopUpHelper>("PopUpConfirm");
		Assert.Equal("T", popUp.PopUpTitle.text);
		popUp.Cancel();
		Game.Run(1);
		Assert.False(answer);
		Assert.False(popUp.gameObject.activeSelf);

		// Three notifications are queued: the level-up shows at once, the info text is absent
		// until 3.5 s later and gone 1.5 s after that (its 1 s duration), and only then is the
		// quest reward shown.
		UI.ShowLevelUpNotification(2);
		UI.ShowGenericUINotification("Timed", 1f);
		UI.ShowQuestCompleteNotification("First quest", StoreAssets.COINS_ITEM_ID, 50);
		Assert.Equal("Level 2", Shown<LevelUpNotification>("LevelUpNotification").LevelText.text);
		Assert.Null(GameObject.Find("UIInfoNotification"));
		Game.Run(3.5f);
		Assert.Equal("Timed", Notification);
		Game.Run(1.5f);
		Assert.Null(GameObject.Find("UIInfoNotification"));
		Assert.Equal("+50", Shown<UIQuestNotification>("QuestCompleteNotification").RewardAmountText.text);

		GameObject menu;
		// With no target object, no menu is opened and the out value is null.
		UI.OpenPopUpAtObject(null, "UpgradeMenuUp", UISystem.PopUpPosition.Above, out menu);
		Assert.Null(menu);
		UI.ShowFXText3D("+5 XP", Vector3.one, Color.green);
		Assert.Equal("+5 XP", Shown<TextMesh>("FXTextIndication").text);
		Game.Run(3);
		Assert.Null(GameObject.Find("FXTextIndication"));
		UI.ShowGenericLoading();
		Assert.NotNull(GameObject.Find("GenericLoadingCanvas"));
		UI.CloseGenericLoading();
		Assert.Null(GameObject.Find("GenericLoadingCanvas"));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void RatePromptOnlyAfterEnoughBootsAndOnReturnFromSystemSelect()
	{
		// A fresh boot followed by a return from system select must not prompt because too few
		// boots have happened.
		Game.Boot();
		GoTo(Levels.Scene_Planetary_System_Select);
		GoTo(Levels.Scene_Main_Menu);
		Assert.Null(AndroidRateUsPopUp.Last);
		Game.Boot(false);
		Game.Boot(false);
		// A return from the survival select screen gives no prompt, even after two more boots.
		GoTo(Levels.Scene_SurvivalMode_Select);
		GoTo(Levels.Scene_Main_Menu);
		Assert.Null(AndroidRateUsPopUp.Last);
		GoTo(Levels.Scene_Planetary_System_Select);
		GoTo(Levels.Scene_Main_Menu);
		// REMIND raises the boot threshold to 6, so the next return from system select shows
		// nothing until another boot on top of a count of 5 reaches it.
		AndroidRateUsPopUp.Last.Answer(AndroidDialogResult.REMIND);
		Assert.Equal(6, PlayerPrefs.GetInt("BootCountToRate"));
		GoTo(Levels.Scene_Planetary_System_Select);
		GoTo(Levels.Scene_Main_Menu);
		Assert.Null(AndroidRateUsPopUp.Last);
		PlayerPrefs.SetInt("BootUpCount", 5);
		Game.Boot(false);
		GoTo(Levels.Scene_Planetary_System_Select);
		GoTo(Levels.Scene_Main_Menu);
		// RATED opens the store page (seen as a log line here) and records the state as rated.
		Assert.Contains("OpenURL: market://details?id=com.belsalin.norlavia", LogOf(() => AndroidRateUsPopUp.Last.Answer(AndroidDialogResult.RATED)));
		Assert.Equal(1, PlayerPrefs.GetInt("RateGameState"));
	}

	[Fact]
	public void InterstitialOnReturnToMenuAtMostOncePerMinuteAndNeverForPremium()
	{
		Game.Boot();
		// Running 61 s first gets past the one-minute gap between interstitials.
		Game.Run(61);
		GoTo(Levels.Scene_Planetary_System_Select);
		GoTo(Levels.Scene_Main_Menu);
		Assert.False(Chartboost.hasInterstitial(CBLocation.Default));
		GoTo(Levels.Scene_Planetary_System_Select);
		GoTo(Levels.Scene_Main_Menu);
		// The second return leaves an interstitial cached; after premium is bought, ShowAd leaves
		// it still cached, so no ad was shown.
		Assert.True(Chartboost.hasInterstitial(CBLocation.Default));
		StoreInventory.GiveItem(StoreAssets.GO_PREMIUM_ID, 1);
		Buttons.ShowAd();
		Game.Run(1);
		Assert.True(Chartboost.hasInterstitial(CBLocation.Default));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void AudioSettingsAreSavedAndAppliedAtTheNextBoot()
	{
		Game.Boot();
		Buttons.OpenSettingsMenu();
		Game.Run(0.5f);
		UISettings settings = Shown<UISettings>("UISettings");
		Assert.Equal("1.0", settings.appVersionText.text);
		// Each slider value is set and then passed to its handler, since the test calls the
		// handlers directly rather than through UI events.
		settings.musicControl.value = -10;
		settings.SetMusicVolume(settings.musicControl.value);
		settings.soundEffectControl.value = -25;
		settings.SetSoundEffectsVolume(settings.soundEffectControl.value);
		settings.soundToggle.isOn = false;
		settings.SetSoundOnOff(settings.soundToggle);
		float sfx;
		Singleton<AudioManager>.Instance.masterMixer.GetFloat("sfxVol", out sfx);
		// Sound off drives the sfx group to the mixer floor of -80 dB.
		Assert.Equal(-80f, sfx);
		settings.CloseMenu();

		Game.Boot(false);
		float music, master;
		Singleton<AudioManager>.Instance.masterMixer.GetFloat("musicVol", out music);
		Singleton<AudioManager>.Instance.masterMixer.GetFloat("sfxVol", out sfx);
		Singleton<AudioManager>.Instance.masterMixer.GetFloat("masterVol", out master);
		// After a reboot the saved music volume comes back, while sound off keeps sfx and master
		// at -80 dB.
		Assert.Equal(new[] { -10f, -80f, -80f }, new[] { music, sfx, master });
		Buttons.OpenSettingsMenu();
		Assert.False(Shown<UISettings>("UISettings").soundToggle.isOn);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void QuestsTabAsksToSignInThenLoadsTheQuests()
	{
		Game.Boot();
		// Seeds the quest list returned by the Google Play stub: one quest in each state.
		SA.Common.Pattern.Singleton<GooglePlayQuests>.Instance.Hold(new GP_Quest { Name = "Open", state = GP_QuestState.STATE_OPEN },
			new GP_Quest { Name = "Accepted", state = GP_QuestState.STATE_ACCEPTED }, new GP_Quest { Name = "Done", state = GP_QuestState.STATE_COMPLETED });
		Buttons.OpenQuestsMenu();
		GameObject profile = GameObject.Find("UIProfile");
		Assert.True(profile.GetComponent<UIProfile>().QuestsTab.activeSelf);
		Assert.Equal("Connect to Google Play and try again", Shown<PopUpHelper>("PopUpInfo").InfoText.text);
		Game.Run(0.5f);
		Assert.Null(UnityEngine.Object.FindObjectOfType<UIQuestItem>());
		// The profile goes back to the pool so that the next OpenQuestsMenu opens it again with
		// the player signed in.
		Buttons.ReturnObjectToPool(profile);
		Buttons.LoginToGPlay();
		Buttons.OpenQuestsMenu();
		UIQuestsLoader loader = UnityEngine.Object.FindObjectOfType<UIQuestsLoader>();
		Assert.True(loader.LoadPanel.activeSelf);
		Game.Run(0.5f);
		Assert.False(loader.LoadPanel.activeSelf);
		// The completed quest is filtered out; only open and accepted quests are listed.
		Assert.Equal(new[] { "Open", "Accepted" }, loader.QuestsContainer.GetComponentsInChildren<UIQuestItem>().Select(q => q.QuestNameText.text));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void GooglePlaySignInSignOutAndStatus()
	{
		Game.Boot();
		Buttons.CheckConnectionStatus();
		Assert.Equal("Not connected to Google Play", Notification);
		Buttons.LoginToGPlay();
		Buttons.CheckConnectionStatus();
		// The connected status shows only after 4 s of frames, once the sign-in has completed.
		Game.Run(4);
		Assert.Equal("Connected to Google Play", Notification);
		Buttons.DisconnectWithClearDefaults();
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void CloudSaveStoresAndRestoresTheProgress()
	{
		Game.Boot();
		GameDataManager data = Singleton<GameDataManager>.Instance;
		Buttons.LoadCloudSaveUI();
		// Confirming a cloud load with nothing saved ends in the not-found notification.
		Shown<PopUpHelper>("PopUpConfirm").Confirm();
		Game.Run(0.5f);
		Assert.Equal("No cloud save found", Notification);

		data.SetStageStatus("tut101", "Hestia", DifficultyLevel.name.Normal, true);
		Buttons.OpenGoogleCloudSaveUI();
		// The snapshot stores the progress up to tut101; tut102 is then finished only locally.
		GooglePlaySavedGamesManager.Instance.PickNewSave();
		data.SetStageStatus("tut102", "Hestia", DifficultyLevel.name.Normal, true);
		Buttons.OpenGoogleCloudSaveUI();
		// Loading that snapshot replaces the local progress, so after the reboot tut101 is done
		// and tut102 is not.
		GooglePlaySavedGamesManager.Instance.PickSnapshot("NorlaviaSave");
		Game.Boot(false);
		data = Singleton<GameDataManager>.Instance;
		Assert.Equal("tut101", data.GetLastCompletedStageID());
		Assert.True(data.GetStageCompletionStatus("tut101", DifficultyLevel.name.Normal));
		Assert.False(data.GetStageCompletionStatus("tut102", DifficultyLevel.name.Normal));

		// A cloud save with empty currency lists puts the defaults back.
		StoreInventory.GiveItem(StoreAssets.COINS_ITEM_ID, 100);
		MemoryStream bytes = new MemoryStream();
#pragma warning disable SYSLIB0011
		new BinaryFormatter().Serialize(bytes, new SaveData { LastCompletedStageID = "tut101" });
#pragma warning restore SYSLIB0011
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("NorlaviaSave", "another device", bytes.ToArray());
		GooglePlaySavedGamesManager.Instance.PickSnapshot("NorlaviaSave");
		// Restoring it leaves three currency entries, all at zero, so the 100 coins given above
		// are gone.
		Assert.Equal(3, data.GetAllCurrencyData().Count);
		Assert.All(data.GetAllCurrencyData(), c => Assert.Equal(0, c.balance));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void TweetSignsInFirst()
	{
		Game.Boot();
		// Posting before sign-in starts the Twitter sign-in; after 0.1 s the post succeeds and the
		// not-signed-in path is never logged.
		Buttons.PostTweet("Hello");
		Assert.False(AndroidTwitterManager.Instance.IsAuthed);
		Game.Run(0.1f);
		Assert.True(AndroidTwitterManager.Instance.IsAuthed);
		Assert.Contains("Twitter: posted \"Hello\"", Game.Logs);
		Assert.DoesNotContain("Twitter: not signed in", Game.Logs);
	}

	[Fact]
	public void InfoPanelsCreditsAndToast()
	{
		Game.Boot();
		// An unknown ID opens no info panel.
		Buttons.ShowInfoFor("Nowhere");
		Game.Run(1);
		Assert.Null(GameObject.Find("UIGenericInfo"));
		Buttons.ShowInfoFor("Alpha-R24");
		UIGenericInfo info = Shown<UIGenericInfo>("UIGenericInfo");
		Assert.Equal("The home system.", info.InfoText.text);
		info.CloseInfo();
		Buttons.ShowCredits();
		Assert.Equal("Credits", info.HeadingText.text);
		// The credits reuse the same info panel, so the one shown earlier gets the new heading and
		// text.
		Assert.Contains("<color=lime>Belsalin</color>", info.InfoText.text);
		Assert.Contains("Toast: Hi", LogOf(() => Buttons.ShowToastMessage("Hi")));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void QuitWaitsForItsListeners()
	{
		Game.Boot();
		GameManager game = Singleton<GameManager>.Instance;
		GameObject listener = new GameObject("Saving");
		bool forced = false;
		float released = 0;
		// Unregisters the listener after 0.5 s; if the quit were still waiting 5 s later, the
		// coroutine would set forced and quit itself.
		IEnumerator Release()
		{
			yield return new WaitForSeconds(0.5f);
			released = Time.unscaledTime;
			game.UnregisterQuitListener(listener);
			yield return new WaitForSeconds(5);
			forced = true;
			Application.Quit();
		}
		Buttons.LoginToGPlay();
		game.RegisterQuitListener(listener);
		Buttons.QuitApplication();
		game.StartCoroutine(Release());
		// The quit must come within 0.2 s of the release, before the 5 s fallback, and Google Play
		// is disconnected on the way out.
		PlayerLoop.RunRealTime();
		Assert.False(forced);
		Assert.True(released > 0 && Time.unscaledTime - released < 0.2f);
		Assert.Equal(GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.State);
	}

	[Fact]
	public void ChristmasHatFollowsTodaysDate()
	{
		// The machine's date is not changed: the hat must show exactly when today is in 24 Dec - 7 Jan,
		// and outside December and January its state is left as it was.
		Game.Boot();
		DateTime now = DateTime.Now;
		// Today counts as Christmas from 24 December to 7 January inclusive, e.g. 7 Jan is inside
		// and 8 Jan is outside.
		bool christmas = (now.Month == 12 && now.Day >= 24) || (now.Month == 1 && now.Day <= 7);
		UIChristmasOfferChecker checker = UnityEngine.Object.FindObjectOfType<UIChristmasOfferChecker>();
		Assert.Equal(christmas, checker.ChristmasHat.activeSelf);
		checker.ChristmasHat.SetActive(true);
		// Turning the checker off and on reruns its check on a hat that was forced on; outside
		// December and January the hat must stay on.
		checker.enabled = false;
		checker.enabled = true;
		Assert.Equal(christmas || (now.Month != 12 && now.Month != 1), checker.ChristmasHat.activeSelf);
	}

	[Fact]
	public void ContinueAndNextStage()
	{
		Game.Boot();
		// With no stage done, Continue goes to the system select screen.
		Buttons.LoadNextAvailable();
		Assert.True(Game.RunUntil(() => Game.Scene == Levels.Scene_Planetary_System_Select.ToString()));
		GoTo(Levels.Scene_Main_Menu);
		Singleton<GameDataManager>.Instance.SetStageStatus("tut101", "Hestia", DifficultyLevel.name.Normal, true);
		// Once tut101 is done, the prompt continues in the system last played, Alpha-R24.
		Buttons.PromptToContinueInLastSystemPlayed();
		Assert.True(Game.RunUntil(() => Game.Scene == Levels.Scene_Planetary_System.ToString()));
		Assert.Equal("Alpha-R24", CurrentGame.currentSystemID);
		GoTo(Levels.Scene_Main_Menu);
		// The next stage is chosen at once: tut102 on Hestia at Normal, before the level scene has
		// loaded.
		Buttons.LoadNextAvailable();
		Assert.Equal("tut102", CurrentGame.currentStage.ID);
		Assert.Equal(MyUniverse.Planets.Hestia, CurrentGame.currentPlanet);
		Assert.Equal("Alpha-R24", CurrentGame.currentSystemID);
		Assert.Equal(DifficultyLevel.name.Normal, CurrentGame.currentStageProps.difficulty);
		Assert.True(Game.RunUntil(() => Game.Scene == Levels.Scene_Main_Level.ToString()));
	}
}
