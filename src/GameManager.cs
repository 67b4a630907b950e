/*
 * Acts as the persistent game controller: it subscribes to static events from loaders, ads, the
 * capture-planet screen, objectives and spawners, and answers them mostly by switching music
 * playlists, pausing or failing the level. When a scene loads, OnLevelWasLoaded resets per-level
 * state, saves game data outside the splash scene and branches by scene name; for the main level
 * it builds the background and level objects and then hands off to unit selection or pre-assigned
 * weapons. Init must run once at startup, before any upgrade-icon lookup, because it fills the
 * icon dictionary from two inspector lists. It also owns the pooled store and pause menus, meteor
 * strikes, pod counts, weapon-parameter colours, quit coordination and the dashed range and follow
 * lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using Vectrosity;
using DG.Tweening;

/// <summary>
/// Singleton with a startup Init step driven through IInitCallBack; most of its behaviour is
/// reached through static events or Singleton&lt;GameManager&gt;.Instance.
/// </summary>
public class GameManager : Singleton<GameManager>,IInitCallBack
{

	/// <summary>
	/// Pooled store canvas, reused by every open method and returned to the pool and nulled by
	/// CloseStore.
	/// </summary>
	private GameObject store;
    public GameObject UnitSelectMenuInstance;
    /// <summary>
    /// Assigned by OpenPauseMenu; UnPauseGame returns it to the pool when it is set.
    /// </summary>
    public GameObject PauseMenuObj;

    /// <summary>
    /// Parent transform for the level background built in LoadMainLevelParameters.
    /// </summary>
    public GameObject worldUICanvas;
    public GameObject gameUICanvas;
    public GameObject gameFocusPanelCanvas;

    public List<AudioClip> MainMenuPlaylist;
    public List<AudioClip> PlanetarySystemPlaylist;
    public List<AudioClip> MainLevelPlaylist;
    public List<AudioClip> CapturePlanetPlaylist;
    public List<AudioClip> MotherShipPlaylist;

    public delegate void DroppableObjectReturned();
    /// <summary>
    /// Raised only through DroppableObjectReturnedEvent, which skips it when nothing is subscribed.
    /// </summary>
    public static event DroppableObjectReturned droppableObjectReturned;

    public Constants constants = new Constants();
    public Tags tags = new Tags();
    public MessageParams messageParams = new MessageParams();
    public PlayerData playerData = new PlayerData();

    /// <summary>
    /// Emptied each time the main level scene loads, before the level parameters are built.
    /// </summary>
    public List<GameObject> slotsInOrder = new List<GameObject>();

    private string gameURL = "market://details?id=com.belsalin.norlavia";

    /// <summary>
    /// Maps a GameObject to its ObjectData; the first registration for an object wins and later
    /// ones are ignored.
    /// </summary>
    private Dictionary<GameObject, ObjectData> BehaviourCacheDict = new Dictionary<GameObject, ObjectData>();

    /// <summary>
    /// Per-level pod counters, cleared in LoadMainLevelParameters and kept at zero or above.
    /// </summary>
    private Dictionary<GUIPodScript.PodType, int> podAvailCountForPodType = new Dictionary<GUIPodScript.PodType, int>();

    // Double coins and Premuim store booleans
    public bool isDoubleCoins;
    public bool isPremiumPack;
    public bool isDoubleXP;

    // boot ups
    public int numberOfBootUps;

    /// <summary>
    /// Chooses between the Normal and Survival branches in level loading, StartLevel and
    /// CallMeteorStrike.
    /// </summary>
    public enum GameType
    {
        Normal,
        Survival
    }

    public delegate void UpdatePower();
    public static event UpdatePower updatePower;

    public delegate void UpdateResource();
    public static event UpdateResource updateResource;

    public delegate void ResetUnitSlot();
    public static event ResetUnitSlot resetUnitSlot;

    public delegate void PlanetarySystemLoaded(string systemName);
    public static event PlanetarySystemLoaded planetarySystemLoaded;

    /// <summary>
    /// Raised with the current stage properties only when a Normal game's main level loads.
    /// </summary>
    public static event Action<NORLAVIA_PlanetStageProperties> loadStageParameters;
    public static event Action loadSurvivalModeParams;

    public static event Action beginSurvivalMode;

    public static event Action loadUnitSelectMenu;
    /// <summary>
    /// Receives the stage's weapon names plus a completion callback; the callback GameManager
    /// passes raises letTheGameBegin.
    /// </summary>
    public static event Action<List<string>,Action> assignWeaponsToSlots;

    public delegate void LetTheGameBegin();
    public static event LetTheGameBegin letTheGameBegin;

    public static event Action startSpawningEnemies;

    public delegate void LaneEssentialsLoaded();
    public static event LaneEssentialsLoaded laneEssentialsLoaded;

    /// <summary>
    /// Raised at most once per scene load, because levelEnded blocks every later call until
    /// OnLevelWasLoaded resets it.
    /// </summary>
    public static event Action<string> levelFailed;

    /// <summary>
    /// Kept so a strike still running can be stopped when a new scene loads; StrikeMeteors clears
    /// it when it finishes.
    /// </summary>
    private Coroutine meteorStrikeCoroutine;
    private bool levelEnded;
    /// <summary>
    /// Damage passed to each meteor's Strike call.
    /// </summary>
    private int meteorStrikeDamage = 1000;
    /// <summary>
    /// Cap on targets per strike; CallMeteorStrike trims the enemy list down to this count.
    /// </summary>
    private int maxMeteorsAtOnce = 10;
    private string levelLostDefaultText = "Aliens invaded our Planet!";
    public int MeteorStrikeDamagePts
    {
        get
        {
            return meteorStrikeDamage;
        }
    }

    public static event Action onApplicationQuit;

    public bool isLevelEnded
    {
        get
        {
            return levelEnded;
        }
    }

    /// <summary>
    /// QuitApplication waits until this list is empty before quitting; duplicates are allowed, so
    /// an object added twice must be removed twice.
    /// </summary>
    private List<GameObject> onQuitListeners = new List<GameObject>();

    /// <summary>
    /// Subscribes to static events; OnDisable removes the same handlers, and both lists must stay
    /// in step or a disabled manager keeps receiving events.
    /// </summary>
    private void OnEnable()
    {
        SplashScreen.gameDataLoaded += HandlegameDataLoaded;
        ChartboostSDK.Chartboost.didCloseRewardedVideo += HandledidCloseAd;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo += HandledidDisplayAd;
        ChartboostSDK.Chartboost.didDisplayInterstitial += HandledidDisplayAd;
        ChartboostSDK.Chartboost.didCloseInterstitial += HandledidCloseAd;
        ProgressionManager.levelUpNotification += HandlelevelUpNotification;

        LevelLoader.beforeLevelLoad += HandlebeforeLevelLoad;

        CapturePlanet.startGame += HandlestartCapturePlanetGame;
        CapturePlanet.planetCaptured += StopPuzzleMusic;
        CapturePlanet.stopGame += StopPuzzleMusic;
        CapturePlanet.timeOut += StopPuzzleMusic;
        CapturePlanet.capturePlanetOpened += HandlecapturePlanetOpened;
        CapturePlanet.capturePlanetClosed += HandlecapturePlanetClosed;

        VELTEREL_ObjectivesManager.objectivesLoaded += HandleobjectivesLoaded;
        VELTEREL_ObjectivesManager.objectiveFailed += HandleobjectiveFailed;

        EnemySpawner.motherShipSpawned += HandlemotherShipSpawned;

        SpawnManager.playDefaultMainLevelAudio += SpawnManager_playDefaultMainLevelAudio;
    }

    private void OnDisable()
    {
        SplashScreen.gameDataLoaded -= HandlegameDataLoaded;
        ChartboostSDK.Chartboost.didCloseRewardedVideo -= HandledidCloseAd;
        ChartboostSDK.Chartboost.didDisplayRewardedVideo -= HandledidDisplayAd;
        ChartboostSDK.Chartboost.didDisplayInterstitial -= HandledidDisplayAd;
        ChartboostSDK.Chartboost.didCloseInterstitial -= HandledidCloseAd;
        ProgressionManager.levelUpNotification -= HandlelevelUpNotification;

        LevelLoader.beforeLevelLoad -= HandlebeforeLevelLoad;

        CapturePlanet.startGame -= HandlestartCapturePlanetGame;
        CapturePlanet.planetCaptured -= StopPuzzleMusic;
        CapturePlanet.stopGame -= StopPuzzleMusic;
        CapturePlanet.timeOut -= StopPuzzleMusic;
        CapturePlanet.capturePlanetOpened -= HandlecapturePlanetOpened;
        CapturePlanet.capturePlanetClosed -= HandlecapturePlanetClosed;

        VELTEREL_ObjectivesManager.objectivesLoaded -= HandleobjectivesLoaded;
        VELTEREL_ObjectivesManager.objectiveFailed -= HandleobjectiveFailed;

        EnemySpawner.motherShipSpawned -= HandlemotherShipSpawned;

        SpawnManager.playDefaultMainLevelAudio -= SpawnManager_playDefaultMainLevelAudio;
    }

    /// <summary>
    /// Each music switch calls StopMusic and starts the new playlist from the callback handed to
    /// it, rather than calling PlayPlayList directly.
    /// </summary>
    private void SpawnManager_playDefaultMainLevelAudio()
    {
        Singleton<AudioManager>.Instance.StopMusic(() => {
            Singleton<AudioManager>.Instance.PlayPlayList(MainLevelPlaylist, 1f, true, false);
        });
    }

    private void HandlemotherShipSpawned(GameObject arg1, EnemySpawner arg2)
    {
        Singleton<AudioManager>.Instance.StopMusic(() => {
            Singleton<AudioManager>.Instance.PlayPlayList(MotherShipPlaylist, 1f, true, false);
        });
    }

    private void HandleobjectiveFailed(VELTEREL_Objective obj, VELTEREL_ObjectiveTarget objTarget)
    {
        ProcessObjectiveFailed(obj, objTarget);
    }

    private void HandleobjectivesLoaded(Dictionary<VELTEREL_Objective, VELTEREL_ObjectiveTarget> objectivesDict)
    {
        ProcessObjectivesLoad(objectivesDict);
    }

    private void HandlecapturePlanetClosed()
    {
        Singleton<AudioManager>.Instance.StopMusic(() => {
            Singleton<AudioManager>.Instance.PlayPlayList(PlanetarySystemPlaylist, 1f, true, true);
        });
    }

    /// <summary>
    /// Passes an empty callback, so the capture screen opens with no playlist started;
    /// HandlestartCapturePlanetGame or HandlecapturePlanetClosed start one later.
    /// </summary>
    private void HandlecapturePlanetOpened()
    {
        Singleton<AudioManager>.Instance.StopMusic(() => { });
    }

    private void StopPuzzleMusic()
    {

    }

    private void HandlestartCapturePlanetGame()
    {
        Singleton<AudioManager>.Instance.StopMusic(() =>
        {
            Singleton<AudioManager>.Instance.PlayPlayList(CapturePlanetPlaylist, 1f, true, false);
        });
    }

    /// <summary>
    /// Registers only for the main level scene; MainGameLevelWasLoaded unregisters as its last step
    /// once the level is set up.
    /// </summary>
    private void HandlebeforeLevelLoad(string levelName)
    {
        if (levelName.Equals(Constants.GameLevels.Scene_Main_Level.ToString()))
        {
            LevelLoader.RegisterLoadingObject(gameObject);
        }
    }

    private void HandlelevelUpNotification(int level)
    {
        ShowNotificationOnUpgradeUnlock(level);
    }

    /// <summary>
    /// Both rewarded videos and interstitials pause all audio on display; HandledidCloseAd resumes
    /// it on close.
    /// </summary>
    private void HandledidDisplayAd(ChartboostSDK.CBLocation obj)
    {
        Singleton<AudioManager>.Instance.PauseAllAudio();
    }

    private void HandledidCloseAd(ChartboostSDK.CBLocation obj)
    {
        Singleton<AudioManager>.Instance.ResumeAllAudio();
    }

    /// <summary>
    /// Upgrade unlocks are registered once game data has loaded, since they read unlock levels from
    /// UpgradeChain.
    /// </summary>
    private void HandlegameDataLoaded()
    {
        RegisterUpgradeLevelUnlocks();
    }

    /// <summary>
    /// Raises the begin and spawn events first; Survival games then also raise beginSurvivalMode
    /// when it has subscribers.
    /// </summary>
    public void StartLevel()
    {
        letTheGameBegin();
        startSpawningEnemies();

        if (CurrentGame.currentGameType == GameType.Survival)
        {
            if(beginSurvivalMode != null)
            {
                beginSurvivalMode();
            }
        }
    }

    /// <summary>
    /// Pairs upgradeLevelRanking with UpgradeIconsList by index, so the icon list must be at least
    /// as long and in the same order; a repeated level, or a second call to Init, throws from
    /// Dictionary.Add.
    /// </summary>
    public void Init(Action callBack)
    {
        for(int i = 0; i < upgradeLevelRanking.Count; i++)
        {
            UpgradeIconsDict.Add(upgradeLevelRanking[i], UpgradeIconsList[i]);
        }

        // Stored boot count goes up by one on each Init, for example from 4 to 5, and
        // MainMenuLoaded compares it against the rate-popup threshold.
        numberOfBootUps = PlayerPrefs.GetInt("BootUpCount",0);
        numberOfBootUps++;
        PlayerPrefs.SetInt("BootUpCount", numberOfBootUps);

        // Snapshot of the colour values taken at startup; later changes to the dictionary are not
        // reflected in it.
        paramColorsList = WeaponParameterColors.Values.ToList<Color>();

        DOTween.Init();

        LeanTween.init();
        // Unregisters from the splash screen before handing control back through the callback.
        InitComplete();
        callBack();
    }

    private void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(this.gameObject);
    }
    
    public void DroppableObjectReturnedEvent()
    {
        if (droppableObjectReturned != null)
        {
            droppableObjectReturned();
        }
    }

    public void ResetUnitSlotEvent()
    {
        if (resetUnitSlot != null)
        {
            resetUnitSlot();
        }
    }
    
    public void UpdatePowerEvent()
    {
        if (updatePower != null)
        {
            updatePower();
        }
    }

    public void UpdateResourceEvent()
    {
        if (updateResource != null)
        {
            updateResource();
        }
    }

    public void LaneEssentialsLoadedEvent()
    {
        if (laneEssentialsLoaded != null)
        {
            laneEssentialsLoaded();
        }
    }

    /// <summary>
    /// Only the first call after a scene load does anything; levelEnded is set even when no one
    /// listens, so later failures are ignored.
    /// </summary>
    public void LevelFailedEvent()
    {
        if (!levelEnded)
        {
            if (levelFailed != null)
            {
                levelFailed(levelLostDefaultText);
            }

            levelEnded = true;
        }
    }

    /// <summary>
    /// Same one-shot rule as the default overload, but with caller-supplied end text such as an
    /// objective failure message.
    /// </summary>
    public void LevelFailedEvent(string endInfoText)
    {
        if (!levelEnded)
        {
            if (levelFailed != null)
            {
                levelFailed(endInfoText);
            }
            levelEnded = true;
        }
    }

    public void StartSpawningEnemiesEvent()
    {
        if (startSpawningEnemies != null)
        {
            startSpawningEnemies();
        }
    }

    /// <summary>
    /// Opens the pooled pause menu and freezes time at once; UnPauseGame undoes both.
    /// </summary>
    public void PauseGame()
    {
        OpenPauseMenu();
        Time.timeScale = 0;
    }

    /// <summary>
    /// Time freezes on the next frame, not immediately, so code still running this frame sees the
    /// old timeScale.
    /// </summary>
    public void PauseGameWithoutMenu()
    {
        StartCoroutine(PauseAfterOneFrame());
    }


    IEnumerator PauseAfterOneFrame()
    {
        // wait till update is complete
        yield return null;

        Time.timeScale = 0;
    }

    /// <summary>
    /// Fetches a fresh menu from the pool on each call and overwrites PauseMenuObj, then
    /// initializes it.
    /// </summary>
    public void OpenPauseMenu()
    {
        PauseMenuObj = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "PauseMenu");
        PauseMenuObj.GetComponent<UIPauseMenu>().Initialize();
    }

    /// <summary>
    /// Restores timeScale to 1 even when the pause came from PauseGameWithoutMenu; CloseStore and
    /// the objectives info panel rely on this.
    /// </summary>
    public void UnPauseGame()
    {
        if (PauseMenuObj != null)
        {
            GeneralPool.Instance.returnItemToPool(PauseMenuObj);
        }

        Time.timeScale = 1;
    }

    /// <summary>
    /// Checks both sources independently, so one XP level can raise an upgrade notification and a
    /// survival unlock notification.
    /// </summary>
    void ShowNotificationOnUpgradeUnlock(int xpLevel)
    {
        if(UpgradeChain.upgradeUnlocksAtXPLevelDict.Values.Contains(xpLevel))
        {
            // Picks the first upgrade level whose unlock XP equals this level; the message suffix
            // is that level's underlying number plus one, so an underlying value of 2 shows 3.
            UpgradeChain.UnitUpgradeLevel unlockedUpgradeLevel = UpgradeChain.upgradeUnlocksAtXPLevelDict.First(p => p.Value == xpLevel).Key;

            Singleton<UISystem>.Instance.ShowGenericUINotification(UpgradeChain.notTag + ((int)unlockedUpgradeLevel + 1), GetIconForUpgradeLevel(unlockedUpgradeLevel).name);
        }
		if (Singleton<SurvivalModeManager>.Instance.xplevelUnlocksDict.ContainsKey (xpLevel)) {
			Singleton<UISystem>.Instance.ShowGenericUINotification(Singleton<SurvivalModeManager>.Instance.xplevelUnlocksDict[xpLevel]);
		}
    }

    /// <summary>
    /// Registers upgrade levels two to five under keys built from the enum name, such as "upg_two";
    /// level one is not registered.
    /// </summary>
    void RegisterUpgradeLevelUnlocks()
    {
        Singleton<ProgressionManager>.Instance.RegisterUnlock("upg_"+UpgradeChain.UnitUpgradeLevel.two.ToString(), "Weapon Upgrade", UpgradeChain.GetUnlockLevelForUpgradeLevel(UpgradeChain.UnitUpgradeLevel.two));

        Singleton<ProgressionManager>.Instance.RegisterUnlock("upg_" + UpgradeChain.UnitUpgradeLevel.three.ToString(), "Weapon Upgrade", UpgradeChain.GetUnlockLevelForUpgradeLevel(UpgradeChain.UnitUpgradeLevel.three));

        Singleton<ProgressionManager>.Instance.RegisterUnlock("upg_" + UpgradeChain.UnitUpgradeLevel.four.ToString(), "Weapon Upgrade", UpgradeChain.GetUnlockLevelForUpgradeLevel(UpgradeChain.UnitUpgradeLevel.four));

        Singleton<ProgressionManager>.Instance.RegisterUnlock("upg_" + UpgradeChain.UnitUpgradeLevel.five.ToString(), "Weapon Upgrade", UpgradeChain.GetUnlockLevelForUpgradeLevel(UpgradeChain.UnitUpgradeLevel.five));
    }

    void RegisterMiscUnlocks()
    {

    }

    /// <summary>
    /// Reuses the caller's list through ref: existing sliders go back to the pool, the list is
    /// cleared, then one slider is added for each parameter that is both visible on the UI and
    /// upgradable.
    /// </summary>
    public void ShowWeaponParamsAt(GameObject parentObj, UnitWeapon unitWeapon,ref List<GameObject> paramSliders)
    {
        List<WeaponParameter> weaponParams = unitWeapon.Parameters;
        WeaponParameter param;
        // Percentage bonus for the weapon's current upgrade level; 0 gives empty bonus text and 30
        // gives "+30%".
        int multiplier = GameManager.Instance.GetMultiplierForUpgradeLevel(Singleton<GameDataManager>.Instance.GetUnitUpgradeLevel(unitWeapon.Name));

        for(int i  = 0; i < paramSliders.Count; i++)
        {
            GeneralPool.Instance.returnItemToPool(paramSliders[i]);
        }
        paramSliders.Clear();

        for (int i = 0; i < weaponParams.Count; i++)
        {
            param = weaponParams[i];
            if (param.isVisibleOnUI && param.isUpgradable)
            {
                GameObject paramSlider = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "UIParamSlider");
                paramSlider.GetComponent<UIParamSlider>().Initialize(param.ID , param.displayMin, param.displayMax, param.displayVal, param.Name, multiplier == 0 ? string.Empty : "+" + multiplier.ToString() + "%");
                // SetParent keeps the world scale by default, which changes the local scale, so it
                // is reset to one afterwards.
                paramSlider.transform.SetParent(parentObj.transform);
                paramSlider.transform.localScale = Vector3.one;
                paramSliders.Add(paramSlider);
            }
        }
    }

    #region CACHING THE BEHAVIOUR SCRIPTS

    /// <summary>
    /// Duplicate registrations are ignored, so the stored ObjectData does not change after the
    /// first call for a GameObject.
    /// </summary>
    public void RegisterObjectData(GameObject go, ObjectData objData)
    {
        if (!BehaviourCacheDict.ContainsKey(go))
        {
            BehaviourCacheDict.Add(go, objData);
        }
    }

    /// <summary>
    /// Returns null for any object never registered, so callers must check before use.
    /// </summary>
    public ObjectData GetObjectDataFor(GameObject go)
    {
        if (BehaviourCacheDict.ContainsKey(go))
        {
            return BehaviourCacheDict[go];
        }
        return null;
    }

    #endregion

    #region Scene Control

    /// <summary>
    /// Runs on every scene load: it reopens the level-failed gate, clears static level objects,
    /// stops a running meteor strike, saves, then dispatches on the active scene name.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        levelEnded = false;
        constants.ClearStaticLevelObjects();
        // Without this stop, a strike left over from the previous scene would keep spawning
        // meteors at its stored enemy list.
        if (meteorStrikeCoroutine != null)
        {
            StopCoroutine(meteorStrikeCoroutine);
        }

        // Saves on every scene except the splash screen; any exception from Save is swallowed so
        // scene setup continues.
        if (!(SceneManager.GetActiveScene().name == Constants.GameLevels.Scene_Splash_Screen.ToString()))
        {
            try
            {
               Singleton<GameDataManager>.Instance.Save();
            }
            catch { }
        }

        if (SceneManager.GetActiveScene().name == Constants.GameLevels.Scene_Main_Menu.ToString())
        {
            MainMenuLoaded();
        }
        else if (SceneManager.GetActiveScene().name == Constants.GameLevels.Scene_Planetary_System.ToString())
        {
            PlanetarySystemWasLoaded();
        }
        else if (SceneManager.GetActiveScene().name == Constants.GameLevels.Scene_Main_Level.ToString())
        {
            MainGameLevelWasLoaded();
        }
		else if (SceneManager.GetActiveScene().name == Constants.GameLevels.Scene_SurvivalMode_Select.ToString())
		{
			SM_ModeLoaded();
		}

        return;
    }

	void SM_ModeLoaded()
	{
		Singleton<AudioManager>.Instance.PlayPlayList(MainMenuPlaylist, 1, true, true);
	}

    /// <summary>
    /// Marks loading complete, and offers the rate popup only when arriving from the planetary
    /// system select scene.
    /// </summary>
    void MainMenuLoaded()
    {
        Singleton<AudioManager>.Instance.PlayPlayList(MainMenuPlaylist, 1, true, true);
        Singleton<LevelLoader>.Instance.isLoadComplete = true;

        if (Singleton<LevelLoader>.Instance.prevLevel.Equals(Constants.GameLevels.Scene_Planetary_System_Select.ToString()))
        {
            int rateGameState = PlayerPrefs.GetInt("RateGameState", 0);
            int bootsBeforePopUp = PlayerPrefs.GetInt("BootCountToRate",3);

            // Shown only while no rate choice is stored and the boot count has reached the
            // threshold; with the default of 3 it first appears on the third boot.
            if (rateGameState == 0 && numberOfBootUps >= bootsBeforePopUp)
            {
                ShowRateGamePopUp();
            }
        }
    }

    /// <summary>
    /// Resets slots and the enemy total before building the level, then raises the mode-specific
    /// event, starts music and finally releases the loader registration made in
    /// HandlebeforeLevelLoad.
    /// </summary>
    void MainGameLevelWasLoaded()
    {
        slotsInOrder.Clear(); 
        constants.totalEnemiesForSession = 0;

        LoadMainLevelParameters();     

        if(CurrentGame.currentGameType == GameType.Normal)
        {
            if (loadStageParameters != null)
            {
                loadStageParameters(CurrentGame.currentStageProps);
            }
        }
        else if (CurrentGame.currentGameType == GameType.Survival)
        {
            if(loadSurvivalModeParams != null)
            {
                loadSurvivalModeParams();
            }
        }

        Singleton<AudioManager>.Instance.PlayPlayList(MainLevelPlaylist, 1, true, true);
        LevelLoader.UnregisterLoadingObject(gameObject);
    }

    /// <summary>
    /// Announces the current system ID to listeners before starting the planetary system playlist.
    /// </summary>
    void PlanetarySystemWasLoaded()
    {
        planetarySystemLoaded(CurrentGame.currentSystemID);
        Singleton<AudioManager>.Instance.PlayPlayList(PlanetarySystemPlaylist, 1, true, true);
    }

    /// <summary>
    /// Chooses the background prefab from the stage properties in Normal mode or the survival
    /// difficulty otherwise, places it under the world canvas, rebuilds level objects and lanes,
    /// then starts unit selection or weapon pre-assignment.
    /// </summary>
    void LoadMainLevelParameters()
    {
        NORLAVIA_PlanetStageProperties stageProp = null;
        GameObject backGround;
        string backGroundName= string.Empty;
        if(CurrentGame.currentGameType == GameType.Normal)
        {
            stageProp = Singleton<PlanetSystemDetails>.Instance.GetStageProperties(CurrentGame.currentStage.ID, CurrentGame.currentDifficultyChosen);
            backGroundName = stageProp.stagePrefabName;
        }
        else if(CurrentGame.currentGameType == GameType.Survival)
        {
            backGroundName = Singleton<SurvivalModeManager>.Instance.GetPrefabNameForDifficulty(CurrentGame.currentDifficultyChosen);
        }

        backGround = GeneralPool.Instance.getItemFromPool(Tags.GameTags.LevelElement, backGroundName);
        backGround.GetComponent<DynamicBackground>().Initialize(CurrentGame.currentPlanet.ToString());
        backGround.transform.SetParent(worldUICanvas.transform);
        backGround.transform.localScale = new Vector3(1, 1, 1);
        backGround.transform.localPosition = new Vector3(0, 0, 0);
        // Static level objects are cleared and loaded before lane details are initialized.
        constants.ClearStaticLevelObjects();
        constants.LoadStaticLevelObjects();
        constants.InitLaneDetails();
        
        constants.itemSelected = false;
        constants.selectCount = 0;

        podAvailCountForPodType.Clear();

        // stageProp is set only in the Normal branch above, so it is read only inside this Normal
        // branch.
        if(CurrentGame.currentGameType == GameType.Normal)
        {
            if (!stageProp.isPreAssignWeapons)
            {
                if(loadUnitSelectMenu != null)
                {
                    loadUnitSelectMenu();
                }
            }
            else
            {
                List<string> weaponNames = stageProp.preAssignedWeaponsList;
                if(assignWeaponsToSlots != null)
                {
                    // With pre-assigned weapons the unit select menu is skipped, and the game
                    // begins from the assignment callback.
                    assignWeaponsToSlots(weaponNames, () =>
                    {
                        if (letTheGameBegin != null)
                        {
                            letTheGameBegin();
                        }
                    });
                }
            }
        }
        else if(CurrentGame.currentGameType == GameType.Survival)
        {
            if(loadUnitSelectMenu != null)
            {
                loadUnitSelectMenu();
            }
        }
    }

    /// <summary>
    /// A pod type with no entry starts at 0, so the first increase gives 1.
    /// </summary>
    public void IncreasePodCountFor(GUIPodScript.PodType podType)
    {
        if (!podAvailCountForPodType.ContainsKey(podType))
        {
            podAvailCountForPodType.Add(podType, 0);
        }
        podAvailCountForPodType[podType]++;
    }

    /// <summary>
    /// Counts never go below zero: a missing type is added at 0, decremented to -1 and then clamped
    /// back to 0.
    /// </summary>
    public void DecreasePodCountFor(GUIPodScript.PodType podType)
    {
        if (!podAvailCountForPodType.ContainsKey(podType))
        {
            podAvailCountForPodType.Add(podType, 0);
        }
        podAvailCountForPodType[podType]--;
        if(podAvailCountForPodType[podType] < 0)
        {
            podAvailCountForPodType[podType] = 0;
        }
    }

    /// <summary>
    /// Unknown pod types report 0 instead of throwing.
    /// </summary>
    public int GetPodAvailCountForPodType(GUIPodScript.PodType podType)
    {
        if (podAvailCountForPodType.ContainsKey(podType))
        {
            return podAvailCountForPodType[podType];
        }
        return 0;
    }

    /// <summary>
    /// The dialog result is handled by OnRatePopUpClosed through the ActionComplete subscription.
    /// </summary>
    private void ShowRateGamePopUp()
    {
        AndroidRateUsPopUp RPopUp = AndroidRateUsPopUp.Create("Rate The Game", "Your feedback is important! Please take a moment and help us out. Thank you! :)", string.Empty);
        RPopUp.ActionComplete += OnRatePopUpClosed;
    }

    /// <summary>
    /// Rating or declining stores state 1, which stops MainMenuLoaded from showing the popup again;
    /// remind moves the threshold three boots ahead, for example from boot 5 to boot 8.
    /// </summary>
    void OnRatePopUpClosed(AndroidDialogResult result)
    {
        switch (result)
        {
            case AndroidDialogResult.RATED:                
                 PlayerPrefs.SetInt("RateGameState", 1);
                 AndroidNativeUtility.OpenAppRatingPage(gameURL);
                 break;
            case AndroidDialogResult.REMIND:
                PlayerPrefs.SetInt("BootCountToRate", numberOfBootUps + 3);
                break;
            case AndroidDialogResult.DECLINED:
                PlayerPrefs.SetInt("RateGameState", 1);
                break;
        }
    }

    #endregion

    #region Store

    /// <summary>
    /// Reuses the pooled store when one is held and re-initializes it on the main Store tab on each
    /// call.
    /// </summary>
    public void OpenStore()
    {
        if (store == null)
        {
            store = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "StoreCanvas");
        }
        
        store.GetComponent<StoreUI>().Initialize(StoreUI.StoreTabs.Store);
    }

    public void OpenStoreWithTab(StoreUI.StoreTabs defaultTab)
    {
        if (store == null)
        {
            store = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "StoreCanvas");
        }

        store.GetComponent<StoreUI>().Initialize(defaultTab);
    }

    /// <summary>
    /// In the main level the weapons tab is disabled and time freezes on the next frame; CloseStore
    /// unpauses.
    /// </summary>
    public void OpenStoreInMainLevel(StoreUI.StoreTabs defaultTab)
    {
        OpenStoreWithTab(defaultTab);
        store.GetComponent<StoreUI>().DisableTab(StoreUI.StoreTabs.Weapons);
        PauseGameWithoutMenu();
    }

    public void OpenStore(StoreUI.StoreTabs defaultTab)
    {
        if(store == null)
        {
            store = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "StoreCanvas");
        }

        store.GetComponent<StoreUI>().Initialize(defaultTab);
    }

    /// <summary>
    /// Returns the store to the pool, clears the reference so the next open fetches a new one, and
    /// always resets timeScale to 1.
    /// </summary>
    public void CloseStore()
    {
        if(store != null)
        {
            GeneralPool.Instance.returnItemToPool(store);
        }
        store = null;

        UnPauseGame();
    }

    public void OpenSettingMenu()
    {
        GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "UISettings");
    }

    public void OpenProfileMenu()
    {
        GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "UIProfile");
    }

    /// <summary>
    /// Opens a pooled profile canvas and switches it straight to the quests tab.
    /// </summary>
    public void OpenQuestsMenu()
    {
        GameObject profileCanvas = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "UIProfile");
        profileCanvas.GetComponent<UIProfile>().OpenQuestsTab();
    }

    #endregion

    #region Upgrade Level & Icons

    /// <summary>
    /// Percentage bonus per upgrade level: 0, 15, 30, 60 and 100 for levels one to five.
    /// </summary>
    private Dictionary<UpgradeChain.UnitUpgradeLevel, int> UpgradeLevelMultipliersDict = new Dictionary<UpgradeChain.UnitUpgradeLevel, int>()
    {
        {UpgradeChain.UnitUpgradeLevel.one,0 },
        {UpgradeChain.UnitUpgradeLevel.two,15 },
        {UpgradeChain.UnitUpgradeLevel.three,30 },
        {UpgradeChain.UnitUpgradeLevel.four,60 },
        {UpgradeChain.UnitUpgradeLevel.five,100 },
    };

    /// <summary>
    /// Indexer lookup, so a level missing from the table throws KeyNotFoundException.
    /// </summary>
    public int GetMultiplierForUpgradeLevel(UpgradeChain.UnitUpgradeLevel level)
    {
        return UpgradeLevelMultipliersDict[level];
    }

    /// <summary>
    /// Paired by index with UpgradeIconsList when Init fills UpgradeIconsDict.
    /// </summary>
    public List<UpgradeChain.UnitUpgradeLevel> upgradeLevelRanking;

    public List<Sprite> UpgradeIconsList;

    /// <summary>
    /// Empty until Init runs; lookups made before Init throw.
    /// </summary>
    private Dictionary<UpgradeChain.UnitUpgradeLevel, Sprite> UpgradeIconsDict = new Dictionary<UpgradeChain.UnitUpgradeLevel, Sprite>();

    public Sprite GetIconForUpgradeLevel(UpgradeChain.UnitUpgradeLevel level)
    {
        return UpgradeIconsDict[level];
    }

    /// <summary>
    /// The empty icon is the sprite stored for upgrade level one.
    /// </summary>
    public Sprite GetEmtptyIcon()
    {
        return UpgradeIconsDict[UpgradeChain.UnitUpgradeLevel.one];
    }
    #endregion

    #region Quit Handling

    /// <summary>
    /// Objects register here so QuitApplication waits for them; each must unregister itself once
    /// its quit work is done.
    /// </summary>
    public void RegisterQuitListener(GameObject obj)
    {
        onQuitListeners.Add(obj);
    }

    public void UnregisterQuitListener(GameObject obj)
    {
        if (onQuitListeners.Contains(obj))
        {
            onQuitListeners.Remove(obj);
        }
    }

    /// <summary>
    /// Disconnects from Google Play, raises onApplicationQuit so listeners can start their work,
    /// then quits only once every registered listener has unregistered.
    /// </summary>
    public void QuitApplication()
    {
        GooglePlayConnection.Instance.Disconnect();

        if (onApplicationQuit != null)
        {
            onApplicationQuit();
        }

        StartCoroutine(WaitForQuitListenersAndQuit());        
    }

    /// <summary>
    /// Checks once per frame; quitting waits for as long as any listener stays registered.
    /// </summary>
    IEnumerator WaitForQuitListenersAndQuit()
    {
        while(onQuitListeners.Count > 0)
        {
            yield return null;
        }

        Application.Quit();
    }
    #endregion

    #region Weapon Stats
    /// <summary>
    /// Protected, so code outside the class hierarchy cannot construct it with new.
    /// </summary>
    protected GameManager()
    {
    }


    #endregion

    #region Weapon Params Colors
    public List<Color> paramColorsList;

    /// <summary>
    /// Keyed by weapon parameter ID; IDs not listed fall back to grey in GetWeaponParameterColor.
    /// </summary>
    Dictionary<string, Color> WeaponParameterColors = new Dictionary<string, Color>()
    {
        {"health",Color.cyan },
        {"damage",new Color32(255,86,86,255) },
        {"range",new Color32(221,68,255,255) },
        {"rate_of_fire",new Color32(7,212,0,255) },
        {"life_time",new Color32(255,224,92,255) },
    };

    public Color GetWeaponParameterColor(string paramID)
    {
        if(WeaponParameterColors.ContainsKey(paramID))
        {
            return WeaponParameterColors[paramID];
        }

        return Color.grey;
    }

    #endregion

    #region Meteor Strike

    /// <summary>
    /// Tutorial stages in Normal mode skip the inventory check and cost nothing; otherwise an empty
    /// balance reports false and opens the power-ups store, and a positive balance costs one item
    /// before the strike starts.
    /// </summary>
    public void CallMeteorStrike(Action<bool> isSuccesCallback)
    {
        if (CurrentGame.currentGameType == GameType.Normal)
        {
            //if stage is tutorial, skip this step.
            if (CurrentGame.currentStage != null && CurrentGame.currentStage.isTutorial)
            {
                
            }
            else
            {
                if (Singleton<ResourceManager>.Instance.GetVirtualGoodBalance(Soomla.Store.norlavia.StoreAssets.METEOR_STRIKE_ID) <= 0)
                {
                    isSuccesCallback(false);
                    OpenStoreInMainLevel(StoreUI.StoreTabs.PowerUps);
                    return;
                }
                Soomla.Store.StoreInventory.TakeItem(Soomla.Store.norlavia.StoreAssets.METEOR_STRIKE_ID, 1);
            }
        }
        else if (CurrentGame.currentGameType == GameType.Survival)
        {
            if (Singleton<ResourceManager>.Instance.GetVirtualGoodBalance(Soomla.Store.norlavia.StoreAssets.METEOR_STRIKE_ID) <= 0)
            {
                isSuccesCallback(false);
                OpenStoreInMainLevel(StoreUI.StoreTabs.PowerUps);
                return;
            }
            Soomla.Store.StoreInventory.TakeItem(Soomla.Store.norlavia.StoreAssets.METEOR_STRIKE_ID, 1);
        }

        // Works on a copy of the alive enemies taken now, so enemies spawned later are not
        // targeted.
        List<GameObject> enemies = new List<GameObject>(SpawnManager.GetAllAliveEnemies());
        if(enemies.Count > maxMeteorsAtOnce)
        {
            // With 15 enemies this removes indices 9 to 13, leaving the first nine plus the last
            // one, 10 targets in all.
            enemies.RemoveRange(maxMeteorsAtOnce - 1, enemies.Count - maxMeteorsAtOnce);
        }
        Singleton<UISystem>.Instance.ShowGenericUINotification("Warning Meteor Strike!", 2);
        Singleton<AudioManager>.Instance.PlayAudioClip("meteor_strike", 1, false, false);

        meteorStrikeCoroutine = StartCoroutine(StrikeMeteors(enemies));

        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_METEOR_STRIKES_CALLED",1);

        // Success is reported once the strike coroutine has started, before any meteor lands.
        isSuccesCallback(true);
    }

    /// <summary>
    /// Waits one second, then sends one pooled meteor per target from the end of the list with a
    /// random 0.05 to 0.3 second gap; WaitForSeconds uses scaled time, so a pause holds the strike.
    /// </summary>
    IEnumerator StrikeMeteors(List<GameObject> enemies)
    {
        yield return new WaitForSeconds(1f);

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            GameObject meteor = GeneralPool.Instance.getItemFromPool(Tags.GameTags.Ammo, "Meteor");

            meteor.GetComponent<Meteor>().Strike(enemies[i], MeteorStrikeDamagePts);

            yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f,0.3f));
        }

        meteorStrikeCoroutine = null;
    }

    #endregion

    #region Objectives
    /// <summary>
    /// Each objective's display string is formatted with its target's maxVal, so "Kill {0} enemies"
    /// with 20 reads "Kill 20 enemies"; nothing is shown or paused for an empty dictionary.
    /// </summary>
    private void ProcessObjectivesLoad(Dictionary<VELTEREL_Objective, VELTEREL_ObjectiveTarget> objectivesDict)
    {
        if(objectivesDict.Count > 0)
        {
            List<string> objectiveStringsList = new List<string>();

            foreach(var keyVal in objectivesDict)
            {
                objectiveStringsList.Add(string.Format(keyVal.Key.displayString, keyVal.Value.maxVal));
            }

            GameObject genericInfo = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI,"UIGenericInfo");
            // Closing the info panel unpauses through the callback, which pairs with the pause
            // requested just after it.
            genericInfo.GetComponent<UIGenericInfo>().Initialize("Stage Objectives", objectiveStringsList, () =>
            {
                UnPauseGame();
            });
            PauseGameWithoutMenu();
        }
    }

    /// <summary>
    /// Builds the failure text from the same format as the objectives list and fails the level
    /// through the one-shot gate.
    /// </summary>
    private void ProcessObjectiveFailed(VELTEREL_Objective objective,VELTEREL_ObjectiveTarget target)
    {
        LevelFailedEvent("Stage Objective: "+ string.Format(objective.displayString, target.maxVal) +" - Failed!");
    }
    #endregion

    #region UI APIs
    //create vector line reference

    VectorLine RangeLine;
    /// <summary>
    /// Each line is destroyed and rebuilt on every show, so at most one range line and one follow
    /// line exist at a time.
    /// </summary>
    VectorLine FollowLine;

    /// <summary>
    /// Starts with two placeholder points that ShowRangeLine overwrites; red dashed texture at
    /// width 20.
    /// </summary>
    void CreateRangeLine()
    {
        List<Vector3> rangeLinePoints = new List<Vector3>() { new Vector3(0, 0, 0), new Vector3(0, 0, 0) };
        RangeLine = new VectorLine("RangeLine", rangeLinePoints, constants.DashLineTex, 20.0f);
        RangeLine.color = Color.red;
        RangeLine.textureScale = 2f;
    }

    void CreateFollowLine()
    {
        List<Vector3> followLinePoints = new List<Vector3>() { new Vector3(0, 0, 0), new Vector3(0, 0, 0) };
        FollowLine = new VectorLine("FollowLine", followLinePoints, constants.DashLineTex, 20.0f);
        FollowLine.textureScale = 2f;
        FollowLine.color = Color.green;
    }

    /// <summary>
    /// Destroys any previous range line, builds a new one, sets its two endpoints and draws it.
    /// </summary>
    public void ShowRangeLine(Vector3 startPos, Vector3 endPos)
    {
        HideRangeLine();
        CreateRangeLine();
        RangeLine.points3[0] = startPos;
        RangeLine.points3[1] = endPos;
        RangeLine.Draw();
    }

    /// <summary>
    /// Same rebuild pattern as ShowRangeLine, using the green follow line.
    /// </summary>
    public void ShowFollowLine(Vector3 startPos, Vector3 endPos)
    {
        HideFollowLine();
        CreateFollowLine();
        FollowLine.points3[0] = startPos;
        FollowLine.points3[1] = endPos;
        FollowLine.Draw();
    }

    public void HideRangeLine()
    {
        VectorLine.Destroy(ref RangeLine);
    }

    public void HideFollowLine()
    {
        VectorLine.Destroy(ref FollowLine);
    }
    #endregion
}
