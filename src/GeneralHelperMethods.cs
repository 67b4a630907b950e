/*
 * Gathers small public entry points, most of which pass one call on to a singleton manager:
 * LevelLoader for scenes, GameManager for store, menus and pause, plus XP, audio, pooled UI panels
 * and online services. A few methods carry their own logic. The info panels take a pooled
 * UIGenericInfo and hand it back when no entry exists. LoadNextAvailable walks progress data to
 * choose a stage, a planetary system or the system-select screen. Shared state lives in the static
 * CurrentGame fields, which are written before a scene load starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralHelperMethods : MonoBehaviour {

	#region EVENTS

		/// <summary>
		/// Raised by OpenQuestsMenu after the profile menu has been asked to open; it is null while
		/// nothing subscribes, hence the null checks before every raise.
		/// </summary>
		public static event System.Action openQuestsMenu;
		/// <summary>
		/// Carries the GameObject given to SendClosedUIObjectEvent to each subscriber.
		/// </summary>
		public static event System.Action<GameObject> closedUIObject;
		public static event System.Action resetSurvivalModeSelect;

	#endregion

	#region HELPERS

		public void ReturnObjectToPool(GameObject obj){
			Singleton<GeneralPool>.Instance.returnItemToPool (obj);
		}

	#endregion


	#region Scene-Loading Helpers
	
	public void LoadMainMenu () {
		LoadLevel(Constants.GameLevels.Scene_Main_Menu) ;
	}
	
	public void LoadPlanetarySystemSelect(){
		LoadLevel(Constants.GameLevels.Scene_Planetary_System_Select) ;
	}
	
	public void LoadPlanetarySystem(){
		LoadLevel(Constants.GameLevels.Scene_Planetary_System) ;
	}
	
	public void LoadMainLevel(){
		LoadLevel(Constants.GameLevels.Scene_Main_Level) ;
	}

		public void LoadSurvivalModeMenu(){
			LoadLevel(Constants.GameLevels.Scene_SurvivalMode_Select);
		}


	
		/// <summary>
		/// Every scene helper above goes through this one call, so all scene changes are handled by
		/// LevelLoader.
		/// </summary>
		public void LoadLevel(Constants.GameLevels level){
			Singleton<LevelLoader>.Instance.LoadLevel(level);
		}
		
	#endregion
	
	#region GameManager-Related-Helpers
	public void QuitApplication(){
		Singleton<GameManager>.Instance.QuitApplication ();
	}
	
	public void OpenInAppStore(){
		Singleton<GameManager>.Instance.OpenStore ();
	}

		/// <summary>
		/// The int is cast to StoreUI.StoreTabs with no range check, so an int that names no tab is
		/// passed on unchanged.
		/// </summary>
		public void OpenInAppStoreWithTab(int storeTabEnumVal){
			StoreUI.StoreTabs type = (StoreUI.StoreTabs)storeTabEnumVal;
			Singleton<GameManager>.Instance.OpenStoreWithTab(type);
		}

	public void OpenSettingsMenu(){
		Singleton<GameManager>.Instance.OpenSettingMenu();
	}

		public void OpenProfileMenu(){
			Singleton<GameManager>.Instance.OpenProfileMenu();
		}
	
		public void OpenInAppStoreInMainLevel(){
			Singleton<GameManager>.Instance.OpenStoreInMainLevel(StoreUI.StoreTabs.Store);
		}
	#endregion
	
	#region Persistence
	public void MakePersistentObject(){
		// Keeps this whole GameObject alive across later scene loads, including the ones the
		// helpers above start.
		DontDestroyOnLoad(gameObject);
	}
	#endregion

		#region SOOMLA store related

		public void RestoreInAppPurchases(){
			Singleton<Soomla.Store.norlavia.Store>.Instance.RestoreTransactions();
		}

		#endregion

		#region XP Related

		public void GiveXP(int xp){
			Singleton<ProgressionManager>.Instance.GiveXP(xp);
		}

		public void TakeXP(int xp){
			Singleton<ProgressionManager>.Instance.TakeXP(xp);
		}

		#endregion
	
		#region Generic Game helpers

		public void PauseGame(){
			Singleton<GameManager>.Instance.PauseGame();
		}

		public void UnPauseGame(){
			Singleton<GameManager>.Instance.UnPauseGame();
		}

		/// <summary>
		/// Reloads the main level scene without touching CurrentGame, so the stage already stored
		/// there is played again.
		/// </summary>
		public void RestartLevel(){
			LoadMainLevel();
		}
	
		#endregion
	
		#region Sound-Manager Related

		public void PlayAudioClip(string clipName){
			Singleton<AudioManager>.Instance.PlayAudioClip(clipName);
		}

		#endregion

		#region Google Play Services

		public void LoginToGPlay(){
			Singleton<VELTEREL_GPlayServicesManager>.Instance.SignInAttempt();
		}

		public void DisconnectWithClearDefaults(){
			Singleton<VELTEREL_GPlayServicesManager>.Instance.DisconnectWithDefaults();
		}

		public void CheckConnectionStatus(){
			Singleton<VELTEREL_GPlayServicesManager>.Instance.CheckConStatus();
		}

	#endregion

	#region Cloud Save

		public void LoadCloudSaveUI(){
			Singleton<VELTEREL_CloudSaveManager>.Instance.OpenCustomCloudSaveUI();
		}

		public void OpenGoogleCloudSaveUI(){
			Singleton<VELTEREL_CloudSaveManager>.Instance.OpenCloudSaveUI();
		}
		
	#endregion

	#region Quests
	
		public void ShowQuests(){
			SA.Common.Pattern.Singleton<GooglePlayQuests>.Instance.ShowQuests();
		}

			public void ShowToastMessage(string msg){
				SA.Common.Pattern.Singleton<AndroidNotificationManager>.Instance.ShowToastNotification(msg, 5);
			}
		
	#endregion

	#region leaderboards & achievements
	
		public void OpenAchievementUI(){
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();
		}
	
		public void OpenLeaderBoardsUI(){
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.ShowLeaderBoardsUI();
		}

		/// <summary>
		/// Resets the Google Play record and then the local one in VELTEREL_AchievementsManager.
		/// </summary>
		public void ResetAchievements(){
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.ResetAllAchievements();
			Singleton<VELTEREL_AchievementsManager>.Instance.ResetAllAchievementsLocal();
		}
			
	#endregion

	#region ADS

		public void ShowAd(){
			Singleton<VELTEREL_AdManager>.Instance.ShowInterstitialAd();
		}
	
		public void RefreshAchievements(){
			// The refresh runs only inside the callback and only when the player confirms;
			// cancelling changes nothing.
			Singleton<UISystem>.Instance.OpenPopUpConfirm("Refresh Achievements? If some of them have not unlocked even after completing them", "Confirm", isConfirm=>{ if(isConfirm){
					Singleton<VELTEREL_AchievementsManager>.Instance.RefreshAchievements();	
				} }, 
				"achievement");
		}
		#endregion

	#region Twitter
	
		public void ConnectToTwitter(){
			Singleton<VELTEREL_TwitterManager>.Instance.Connect();
		}
	
		public void PostTweet(string message){
			Singleton<VELTEREL_TwitterManager>.Instance.PostTweet(message);
		}

	#endregion

	#region RVM
	
		public void GetFreeCoins(int amount){
			GameObject gmo = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardedVideoMenu");
			gmo.GetComponent<UIRewardedVideo>().Initialize(amount);
		}

	#endregion

		#region Tutorial Helpers
	
		public void ShowMainLevelTutorial(){
			// Shows the pooled tutorial panel, then pauses with the variant that opens no pause
			// menu.
			Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "MainGameTutorialInfo");
			Singleton<GameManager>.Instance.PauseGameWithoutMenu();
		}
		
		#endregion

		#region UNIVERSE INFO

		public void ShowNotification(string message){
			Singleton<UISystem>.Instance.ShowGenericUINotification(message, UISystem.NotificationLocation.Top);
		}

		/// <summary>
		/// The pooled panel is taken before the lookup; if GetInfo returns null it goes straight
		/// back to the pool. A found entry must hold both "Heading" and "Info" keys, since the
		/// Dictionary indexer throws KeyNotFoundException for a missing key.
		/// </summary>
		public void ShowInfoFor(string id){
			GameObject tmp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIGenericInfo");
			
			Dictionary<string,string> information = Singleton<UniverseInfo>.Instance.GetInfo(id);
			
			if (information != null) {
				tmp.GetComponent<UIGenericInfo>().Initialize(information ["Heading"], information ["Info"]);
			} else {
				Singleton<GeneralPool>.Instance.returnItemToPool(tmp);
			}
		}

		public void ShowCurrentPSystemInfo(){
			GameObject tmp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIGenericInfo");
			
			Dictionary<string,string> information = Singleton<UniverseInfo>.Instance.GetInfo (CurrentGame.currentSystemID);
			
			if (information != null) {
				tmp.GetComponent<UIGenericInfo>().Initialize(information ["Heading"], information ["Info"]);
			} else {
				Singleton<GeneralPool>.Instance.returnItemToPool(tmp);
			}
		}

		public void ShowCurrentPlanetInfo(){
			GameObject tmp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIGenericInfo");

			// The planet enum's integer value indexes PlanetTagValues, so enum order and array
			// order must match; LoadNextAvailable does the reverse with IndexOf.
			Dictionary<string,string> information = Singleton<UniverseInfo>.Instance.GetInfo (MyUniverse.PlanetTagValues[(int)CurrentGame.currentPlanet]);

			if (information != null) {
				tmp.GetComponent<UIGenericInfo>().Initialize(information ["Heading"], information ["Info"]);
			} else {
				Singleton<GeneralPool>.Instance.returnItemToPool(tmp);
			}
		}

		public void OpenCapturePlanetMiniGame(){
			GameObject tmp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UICapturePlanet");

			NORLAVIA_Planet currentPlanet = Singleton<PlanetSystemDetails>.Instance.GetCurrentSelectedPlanet();
			// The panel is initialized only when a planet is selected, using that planet's
			// captureDifficultyCode.
			if (currentPlanet != null) {
				tmp.GetComponent<CapturePlanet>().Initialize(currentPlanet.captureDifficultyCode);
			}
		}

		#endregion

		#region QUESTS UI
		public void OpenQuestsMenu(){
			// The profile menu is opened before openQuestsMenu is raised, so subscribers act after
			// that request.
			Singleton<GameManager>.Instance.OpenProfileMenu();
				
			if(openQuestsMenu != null){
				openQuestsMenu();
			}
		}

		public void SendClosedUIObjectEvent(GameObject obj){
			if (closedUIObject != null) {
				closedUIObject(obj);
			}
		}

		#endregion

		#region SOCIAL LINKS

		public void OpenFBPage(){

		}

		public void OpenTwitterPage(){

		}

		public void OpenGooglePlusPage(){
		
		}

		#endregion

		#region CREDITS

		public void ShowCredits(){
			// Credits are an ordinary UniverseInfo entry under the "Credits" id, with the same
			// Heading and Info keys.
			Dictionary<string,string> tmp = Singleton<UniverseInfo>.Instance.GetInfo ("Credits");
			Singleton<UISystem>.Instance.ShowUIInfoMenu (tmp["Heading"], tmp["Info"]);
		}

		#endregion

		#region CONTINUE GAME

		public void PromptToContinueInLastSystemPlayed(){
			// When a system holds the last completed stage, its ID goes into CurrentGame before
			// the system scene loads; otherwise the system-select scene loads.
			NORLAVIA_PlanetarySystem psystem = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystemForStageID(Singleton<GameDataManager>.Instance.GetLastCompletedStageID());

			if (psystem != null) {
				CurrentGame.currentSystemID = psystem.ID;
				Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System);
			} else {
				Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System_Select);
			}
		}
		#endregion

		#region Survival Mode Menu

		public void ResetSurvivalModeSelect(){
			if(resetSurvivalModeSelect != null){
				resetSurvivalModeSelect();
			}
		}

		#endregion

		/// <summary>
		/// The string "none" in SessionLastCompletedStageID sends control to
		/// PromptToContinueInLastSystemPlayed. Otherwise the stage after GetLastCompletedStageID is
		/// sought. If it exists, CurrentGame is filled for it. If not, the last system is reopened
		/// when it has uncaptured planets or new stages; if it has neither, system select opens
		/// pointed at the next system.
		/// </summary>
		public void LoadNextAvailable(){
			if (Singleton<GameDataManager>.Instance.SessionLastCompletedStageID.Equals("none")) {
				PromptToContinueInLastSystemPlayed();
			} else {
				NORLAVIA_PlanetStage nextStage = Singleton<PlanetSystemDetails>.Instance.GetNextStage(Singleton<GameDataManager>.Instance.GetLastCompletedStageID());
				if(nextStage != null){
						CurrentGame.currentSystemID = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystemForStageID(nextStage.ID).ID;
						CurrentGame.currentPlanet = (MyUniverse.Planets)(System.Array.IndexOf<string>(MyUniverse.PlanetTagValues,nextStage.planetID));
						CurrentGame.currentStage = nextStage;
						// Always prepares the Normal difficulty properties; List.Find returns null
						// if the stage has no Normal entry.
						CurrentGame.currentStageProps = nextStage.stageProperties.Find(s => s.difficulty == DifficultyLevel.name.Normal);
						// Tutorial stages load the main level at once; other stages show the
						// pooled PlanetPlayMenu instead.
						if(nextStage.isTutorial == true){
							Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Level);
						}else{
							GameObject tmp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PlanetPlayMenu");
							tmp.GetComponent<PlanetPlayMenu> ().Initialize (nextStage);
						}
				}else{
						NORLAVIA_PlanetarySystem psystem = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystemForStageID(Singleton<GameDataManager>.Instance.GetLastCompletedStageID());
					if(psystem != null){
						bool hasUncapturedPlanets = Singleton<PlanetSystemDetails>.Instance.AreThereUncapturedPlanetsInPlanetarySystem(psystem);
						if(hasUncapturedPlanets == true){
							CurrentGame.currentSystemID = psystem.ID;
							Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System);
						}else{
							bool hasNewStages = Singleton<PlanetSystemDetails>.Instance.AreThereNewStagesAvailableInPlanetarySystem(psystem);
							if(hasNewStages == true){
								CurrentGame.currentSystemID = psystem.ID;
								Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System);
							}else{
								// The select screen is pointed at the following system by index: a
								// system at index 2 sets psystemSelectPrompt to 3.
								CurrentGame.psystemSelectPrompt = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystemIndex(psystem) + 1;
								Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System_Select);
							}
						}
					}else{
							Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System_Select);		
					}
				}
			}

		}
	#region TEST LEVEL HELPERS

		public void SetCurrentPlanet(string planetName){
			// ignoreCase is true, so "eudora" and "Eudora" both give Planets.Eudora; a name
			// matching no member throws ArgumentException.
			CurrentGame.currentPlanet = (MyUniverse.Planets)System.Enum.Parse(typeof(MyUniverse.Planets), planetName, true);
		}

		public void SetCurrentEnemyBatch(string enemyBatch){
			// The test setters write into the first stageProperties entry of stage "test101",
			// changing the object GetPlanetStage returns.
			NORLAVIA_PlanetStage test = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("test101");
			test.stageProperties [0].EnemyBatchID = enemyBatch;
		}

		public void SetMothershipID(string msid){
			NORLAVIA_PlanetStage test = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("test101");
			test.stageProperties [0].motherShipID = msid;
		}

		public void SetStagePrefab(string prefabName){
			NORLAVIA_PlanetStage test = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("test101");
			test.stageProperties [0].stagePrefabName = prefabName;
		}

		public void GiveVirtualItem(string itemid){
			Singleton<ResourceManager>.Instance.GiveVirtualItem(itemid);
		}

		public void OpenTestAccess(){
			Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "TempTestAccess");

		}

		public void SetMWFU(string val){
			NORLAVIA_PlanetStage test = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("test101");
			// Only 1 turns MWFU on; any other integer turns it off, and non-numeric text makes
			// int.Parse throw FormatException.
			int flag = int.Parse (val); bool mwfu;
			if (flag == 1) mwfu = true; else mwfu = false;
			test.stageProperties [0].MWFU = mwfu;
		}

		public void SetECFB(string val){
			NORLAVIA_PlanetStage test = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("test101");
			// float.Parse uses the current culture's decimal separator and throws FormatException
			// on unreadable text.
			test.stageProperties [0].EnemyCountFactorB = float.Parse (val);
		}

		public void SetELFB(string val){
			NORLAVIA_PlanetStage test = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("test101");
			test.stageProperties [0].EnemyLevelFactorB = float.Parse (val);
		}

		public void LoadTestLevel(){
			// Fixed setup at stage 0 of Eudora. currentStageProps must be set before its
			// difficulty is copied, and every field before LoadMainLevel runs.
			CurrentGame.currentSystemID = "Alpha-R24";
			CurrentGame.currentPlanet = MyUniverse.Planets.Eudora;
			CurrentGame.currentStage = Singleton<PlanetSystemDetails>.Instance.GetPlanetStage ("Eudora", 0);
			CurrentGame.currentStageProps = CurrentGame.currentStage.stageProperties.Find (s => s.difficulty == DifficultyLevel.name.Normal);
			CurrentGame.currentDifficultyChosen = CurrentGame.currentStageProps.difficulty;
			LoadMainLevel ();
		}

	#endregion

}
