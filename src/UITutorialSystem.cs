/*
 * Shows one-time tutorial popups, notifications and a pointing hand in response to game events.
 * Init subscribes to static events on other systems, and OnLevelWasLoaded adds stage-specific
 * listeners based on the active scene and stage. Most handlers unsubscribe themselves on first
 * fire and then call ShowTutorial. ShowTutorial either delays through a coroutine or runs at once,
 * checking a per-tutorial PlayerPrefs key so each popup appears only on its first trigger.
 * ShowTutorialHand keeps a single tracked hand through uiHandRef and handTarget, and the in-level
 * listeners are removed before every level load.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Nothing here reacts to game events until Init has run, because every global subscription is made
/// there.
/// </summary>
public class UITutorialSystem : Singleton<UITutorialSystem>, IInitCallBack
{

    /// <summary>
    /// Passed through unchanged to UITutorialHand.Initialize; this class only forwards the value.
    /// </summary>
    public enum HandType
    {
        Click,
        SwipeUp,
        SwipeDown,
        SwipeLeft,
        SwipeRight

    }

    /// <summary>
    /// Selects a case in the immediate ShowTutorial overload; PlanetSelect and PlanetUnlock have
    /// empty cases and so produce nothing.
    /// </summary>
    public enum TutorialType
    {
        PlanetSelect,
        Module,
        Weapon,
        WeaponSlotAvailable,
        ModuleSlotAvailable,
        MeteorStrike,
        PlanetScan,
        PlanetUnlock,
        Basic,
        StartDefending,
        WeaponUpgrade,
        WeaponSelectComplete,
        CapturePlanetStart,
        CapturePlanetGame,
        ModuleSwipeCollect,
        Quests,
        FirstScanner,
        FirstPlanetComplete,
        FirstGameInfo,
        SurvivalMode
    }


    /// <summary>
    /// The pooled hand object currently on screen, or null; it is cleared when the hand's
    /// completion callback runs or when a new hand replaces it.
    /// </summary>
    private GameObject uiHandRef;



    /// <summary>
    /// Target of the current hand, used to ignore repeat requests for the same object. Because it
    /// starts null, a request with a null target while no hand is shown matches and returns early.
    /// </summary>
    private GameObject handTarget;
    
    /// <summary>
    /// The scan-mode, planet-complete and scanner handlers remove themselves after firing once; the
    /// others stay subscribed and rely on the PlayerPrefs keys in ShowTutorial to show only once.
    /// </summary>
    public void Init(Action callBack)
    {
        PlanetUI.enterScanMode += HandleenterScanMode;
        ProgressionManager.levelUpNotification += HandlelevelUpNotification;
        LevelLoader.beforeLevelLoad += HandlebeforeLevelLoad;
        Planet.newLevelsAvailable += HandlenewLevelsAvailable;
        Planet.planetAvailableToCapture += HandleplanetAvailableToCapture;
        UnitSelectMenu.unitSelectComplete += HandleunitSelectComplete;
        CapturePlanet.capturePlanetStartInidcation += HandlecapturePlanetStartInidcation;
        CapturePlanet.capturePlanetOpened += HandlecapturePlanetOpened;
        UIProfile.questsOpened += HandlequestsOpened;
        Planet.planetComplete += HandleplanetComplete;
        ResourceManager.scannerRecieved += HandlescannerRecieved;

        // callBack is invoked directly, so it must not be null; it runs before InitComplete.
        callBack();
        InitComplete();
    }

    /// <summary>
    /// Unity message; branches on the active scene name, and for the main level also on game type
    /// and stage ID.
    /// </summary>
    private void OnLevelWasLoaded()
    {
        switch (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
        {
            case "Scene_Planetary_System":
                // Both types hit empty cases in ShowTutorial, so these scheduled calls end without
                // showing anything.
                ShowTutorial(TutorialType.PlanetSelect,1);
                ShowTutorial(TutorialType.PlanetUnlock,2);
                break;

            case "Scene_Main_Level":
                if (CurrentGame.currentGameType == GameManager.GameType.Normal)
                {
                    if(CurrentGame.currentStage.isTutorial && CurrentGame.currentStage.ID.Equals("tut101"))   //tutorial level 1
                    {
                        // Invoke looks the method up by name, so renaming RegisterEvents would
                        // silently stop the tutorial-level listeners.
                        Invoke("RegisterEvents",2);                        
                    }else if(CurrentGame.currentStage.isTutorial && CurrentGame.currentStage.ID.Equals("tut102")) //tutorial level 2
                    {
                        // Enemy spawning starts immediately, while the meteor popup waits 2
                        // seconds.
                        ShowTutorial(TutorialType.MeteorStrike,2);
                        Singleton<GameManager>.Instance.StartSpawningEnemiesEvent();
                    }else if(CurrentGame.currentStage.ID.Equals("HestiaS1") && CurrentGame.currentDifficultyChosen == DifficultyLevel.name.Normal)   //hestia stage 1
                    {
                        // Removing before adding keeps repeated loads of this stage from stacking
                        // duplicate handlers; removing a handler that is not attached has no
                        // effect.
                        GUIPodScript.modulePODAvailable -= HandlemodulePODAvailable;
                        GUIPodScript.weaponDropped -= HandleweaponDroppedOpenTut;
                        GUIPodScript.modulePODAvailable += HandlemodulePODAvailable;
                        GUIPodScript.weaponDropped += HandleweaponDroppedOpenTut;
                        ShowTutorial(TutorialType.ModuleSwipeCollect,4);
                        Singleton<GameManager>.Instance.StartSpawningEnemiesEvent();
                    }
                }else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
                {
                    // Same remove-then-add pattern, so one survival load holds at most one copy of
                    // this handler.
                    GUIPodScript.weaponDropped -= HandleSruvivalModeUnitDropped;
                    GUIPodScript.weaponDropped += HandleSruvivalModeUnitDropped;
                }
                break;
    
            default:
                break;
        }
    }

    /// <summary>
    /// Fires once per survival load because it detaches itself; the SurvivalMode counter in
    /// ShowTutorial limits the popup to two showings in total.
    /// </summary>
    void HandleSruvivalModeUnitDropped(GameObject obj)
    {
        GUIPodScript.weaponDropped -= HandleSruvivalModeUnitDropped;
        ShowTutorial(TutorialType.SurvivalMode,1);
    }

    /// <summary>
    /// One-shot for the object's lifetime, since the only subscription is made in Init.
    /// </summary>
    void HandlescannerRecieved()
    {
        ResourceManager.scannerRecieved -= HandlescannerRecieved;
        ShowTutorial(TutorialType.FirstScanner,1);
    }

    void HandleplanetComplete(GameObject obj)
    {
        Planet.planetComplete -= HandleplanetComplete;
        ShowTutorial(TutorialType.FirstPlanetComplete,1);
    }

    /// <summary>
    /// Stays subscribed, so every quests opening reaches ShowTutorial; the QuestsTutorial key
    /// limits the popup to the first.
    /// </summary>
    void HandlequestsOpened()
    {
        ShowTutorial(TutorialType.Quests,1);
    }

    void HandlecapturePlanetOpened()
    {
        ShowTutorial(TutorialType.CapturePlanetGame,1);
    }

    /// <summary>
    /// The start button becomes the hand target 2 seconds later, through the delayed overload's tar
    /// argument.
    /// </summary>
    void HandlecapturePlanetStartInidcation(GameObject startButton)
    {
        ShowTutorial(TutorialType.CapturePlanetStart,2,startButton);
    }

    /// <summary>
    /// Runs 2 seconds after the first tutorial stage loads. It attaches the in-level listeners that
    /// UnRegisterTutorialListeners removes, grants 25 crystals on every such load, then schedules
    /// the Basic popup after 0.5 seconds.
    /// </summary>
    void RegisterEvents()
    {
        UIUnitSlot.uiWeaponSlotSelectable += HandleuiWeaponSlotSelectable;
        UIUnitSlot.uiModuleSlotSelectable += HandleuiModuleSlotSelectable;
        ResourceProductionUnit.moduleCapacityFull += HandlemoduleCapacityFull;
        GUIPodScript.weaponDropped += HandleweaponDropped;
        GUIPodScript.moduleDropped += HandlemoduleDropped;
        GUIPodScript.modulePODAvailable += HandlemodulePODAvailable;
        GUIPodScript.weaponPODAvailable += HandleweaponPODAvailable;

        Singleton<ResourceManager>.Instance.IncreaseCrystals(25);
        ShowTutorial(TutorialType.Basic, 0.5f);
    }

    void HandleunitSelectComplete(GameObject defendButton)
    {
        // The immediate overload is picked because the second argument is a GameObject; the button
        // becomes the hand target once.
        ShowTutorial(TutorialType.WeaponSelectComplete, defendButton);
    }

    void HandleplanetAvailableToCapture(GameObject obj)
    {
        // The 1-to-0 tween over 1 second serves only as a delay; its value is ignored, and the
        // hand lasts 3.
        LeanTween.value(this.gameObject, 1, 0, 1).setOnComplete(() => { ShowTutorialHand(obj, HandType.Click, 3);});
    }

    void HandlenewLevelsAvailable(GameObject obj)
    {
        LeanTween.value(this.gameObject, 1, 0, 1).setOnComplete(() => { ShowTutorialHand(obj, HandType.Click, 3);});
    }

    /// <summary>
    /// Clears the in-level listeners so they cannot fire in the next scene; the subscriptions made
    /// in Init stay.
    /// </summary>
    void HandlebeforeLevelLoad(string obj)
    {
        UnRegisterTutorialListeners();
    }

    /// <summary>
    /// Called at the end of Init, after callBack.
    /// </summary>
    void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(this.gameObject);
    }

    void HandlemoduleDropped(GameObject obj)
    {
        // One-shot; after the first module drop it shows a follow-up notification in the middle of
        // the screen.
        GUIPodScript.moduleDropped -= HandlemoduleDropped;
        Singleton<UISystem>.Instance.ShowGenericUINotification("Now Collect More <color=cyan>Power</color> and <color=magenta>Crystals</color>", 15, UISystem.NotificationLocation.Middle);
    }

    /// <summary>
    /// One-shot pointer at the first available weapon pod, with a lifetime of 4.
    /// </summary>
    void HandleweaponPODAvailable(GameObject obj)
    {
        GUIPodScript.weaponPODAvailable -= HandleweaponPODAvailable;
        ShowTutorialHand(obj, HandType.Click, 4);
    }


    /// <summary>
    /// Shared by the first tutorial level and the Hestia stage 1 path; each one subscribes it, and
    /// it detaches after the first pod.
    /// </summary>
    void HandlemodulePODAvailable(GameObject obj)
    {
        GUIPodScript.modulePODAvailable -= HandlemodulePODAvailable;
        ShowTutorialHand(obj, HandType.Click, 4);
    }


    /// <summary>
    /// Covers both the tutorial-level handlers and HandleweaponDroppedOpenTut from the Hestia path.
    /// HandleSruvivalModeUnitDropped is not in this list.
    /// </summary>
    void UnRegisterTutorialListeners()
    {
        UIUnitSlot.uiWeaponSlotSelectable -= HandleuiWeaponSlotSelectable;
        UIUnitSlot.uiModuleSlotSelectable -= HandleuiModuleSlotSelectable;
        ResourceProductionUnit.moduleCapacityFull -= HandlemoduleCapacityFull;
        GUIPodScript.weaponDropped -= HandleweaponDropped;
        GUIPodScript.weaponDropped -= HandleweaponDroppedOpenTut;
        GUIPodScript.moduleDropped -= HandlemoduleDropped;
        GUIPodScript.modulePODAvailable -= HandlemodulePODAvailable;
        GUIPodScript.weaponPODAvailable -= HandleweaponPODAvailable;
    }
    /// <summary>
    /// Levels above 1 only; the popup follows 5 seconds later and shows once because of its key.
    /// </summary>
    void HandlelevelUpNotification (int level)
    {
        if(level>1)
            ShowTutorial(TutorialType.WeaponUpgrade,5);
    }

    /// <summary>
    /// Detaches on first entry; planetName is not used.
    /// </summary>
    void HandleenterScanMode (string planetName)
    {
        PlanetUI.enterScanMode -= HandleenterScanMode; 
        ShowTutorial(TutorialType.PlanetScan, 1);
    }

    /// <summary>
    /// Tutorial-level path: the first weapon drop starts enemy spawning and schedules
    /// StartDefending after 1 second.
    /// </summary>
    void HandleweaponDropped(GameObject obj)
    {
        GUIPodScript.weaponDropped -= HandleweaponDropped;
        ShowTutorial(TutorialType.StartDefending, 1);
        Singleton<GameManager>.Instance.StartSpawningEnemiesEvent();
    }

    /// <summary>
    /// Hestia path: schedules the Weapon popup, which in turn schedules StartDefending unless that
    /// key is already set.
    /// </summary>
    void HandleweaponDroppedOpenTut(GameObject obj)
    {
        GUIPodScript.weaponDropped -= HandleweaponDroppedOpenTut;
        ShowTutorial(TutorialType.Weapon,1);
    }

    void HandlemoduleCapacityFull(GameObject obj)
    {
        ResourceProductionUnit.moduleCapacityFull -= HandlemoduleCapacityFull;
        // Module has no delay argument, so the immediate overload runs; the hand stays for a
        // lifetime of 30.
        ShowTutorial(TutorialType.Module);
        ShowTutorialHand(obj, HandType.Click, 30);
    }

    void HandleuiWeaponSlotSelectable(GameObject obj)
    {
        UIUnitSlot.uiWeaponSlotSelectable -= HandleuiWeaponSlotSelectable;
        // This case only sets a PlayerPrefs key, so the hand and notification below are the only
        // visible feedback.
        ShowTutorial(TutorialType.WeaponSlotAvailable);
        ShowTutorialHand(obj, HandType.Click, 30);
        Singleton<UISystem>.Instance.ShowGenericUINotification("Now place a <color=lime>Weapon</color>", 8, UISystem.NotificationLocation.Top);
    }

    void HandleuiModuleSlotSelectable(GameObject obj)
    {
        UIUnitSlot.uiModuleSlotSelectable -= HandleuiModuleSlotSelectable;
        ShowTutorial(TutorialType.ModuleSlotAvailable);
        ShowTutorialHand(obj, HandType.Click, 30);
    }

    /// <summary>
    /// Waits t seconds, then calls the immediate overload and discards the returned object.
    /// </summary>
    IEnumerator ShowTutorialAfter(TutorialType type, float t, GameObject target)
    {
        yield return new WaitForSeconds(t);
        ShowTutorial(type,target);
    }

    /// <summary>
    /// Calls such as ShowTutorial(type, 1) resolve here because the int converts to float. The
    /// coroutine runs on this component, so it stops if the object is disabled or destroyed.
    /// </summary>
    public void ShowTutorial(TutorialType type, float afterSecs, GameObject tar = null)
    {
        StartCoroutine(ShowTutorialAfter(type,afterSecs,tar));
    }

    /// <summary>
    /// Returns the pooled popup, or null when the key is already set or the case shows no popup.
    /// Each key is written before the popup is fetched, so a tutorial is marked as seen even if
    /// fetching fails. Many cases pause the game, but nothing here resumes it.
    /// </summary>
    public GameObject ShowTutorial(TutorialType type, GameObject tar = null)
    {

        GameObject tut = null;
        switch (type)
        {
            case TutorialType.Basic:
                if (PlayerPrefs.GetInt("BasicTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("BasicTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "BasicTutorial");
                }
                
                break;

            case TutorialType.Module:
                if (PlayerPrefs.GetInt("ModuleTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("ModuleTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "ModuleTutorial");
                    // The 0-to-1 tween over 1 second only delays the notification.
                    LeanTween.value(this.gameObject, 0, 1, 1).setOnComplete(() =>
                    {
                        Singleton<UISystem>.Instance.ShowGenericUINotification("Collect <color=cyan>Power</color> and <color=Magenta>Crystals</color>", 10, UISystem.NotificationLocation.Middle);
                    });
                }
                break;

            case TutorialType.Weapon:
                if (PlayerPrefs.GetInt("WeaponTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("WeaponTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "WeaponTutorial");
                    // Chains StartDefending after 1 second; if its key is still 0, that pauses the
                    // game again.
                    ShowTutorial(TutorialType.StartDefending, 1);
                }
                break;

            case TutorialType.MeteorStrike:
                if (PlayerPrefs.GetInt("MeteorStrikeTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("MeteorStrikeTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "MeteorStrikeTutorial");
                    // The tween runs 1 to 0 over 1 second, again only as a delay before the
                    // notification.
                    LeanTween.value(this.gameObject, 1, 0, 1).setOnComplete(() =>
                    {
                        Singleton<UISystem>.Instance.ShowGenericUINotification("Wait for all enemy spaceships to arrive", 3, UISystem.NotificationLocation.Top);
                    });
                }
                break;

            case TutorialType.PlanetSelect:
                break;

            case TutorialType.PlanetScan:
                if (PlayerPrefs.GetInt("PlanetScanTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("PlanetScanTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "PlanetScanTutorial");
                }
                break;

            case TutorialType.PlanetUnlock:
                break;

            // Only the key is written, and nothing in this class reads it back.
            case TutorialType.WeaponSlotAvailable:
                if (PlayerPrefs.GetInt("WeaponSlotTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("WeaponSlotTutorial", 1);
                }
                break;

            case TutorialType.ModuleSlotAvailable:
                if (PlayerPrefs.GetInt("ModuleSlotTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("ModuleSlotTutorial", 1);
                }
                break;

            case TutorialType.StartDefending:
                if (PlayerPrefs.GetInt("StartDefendingTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("StartDefendingTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "StartDefendingTutorial");
                }
                break;

            case TutorialType.WeaponUpgrade:
                if (PlayerPrefs.GetInt("WeaponUpgradeTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("WeaponUpgradeTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "WeaponUpgradeTutorial");
                }
                break;

            case TutorialType.WeaponSelectComplete:
                if (PlayerPrefs.GetInt("WeaponChooseCompleteClickDefend", 0) == 0)
                {
                    PlayerPrefs.SetInt("WeaponChooseCompleteClickDefend", 1);
                    // tar may be null here; ShowTutorialHand then compares it with handTarget
                    // before anything else.
                    ShowTutorialHand(tar, HandType.Click, 3);
                }
                break;

            case TutorialType.CapturePlanetStart:
                if (PlayerPrefs.GetInt("CapturePlanetClickStart", 0) == 0)
                {
                    PlayerPrefs.SetInt("CapturePlanetClickStart", 1);
                    ShowTutorialHand(tar, HandType.Click, 2);
                }
                break;

            case TutorialType.CapturePlanetGame:
                if (PlayerPrefs.GetInt("CapturePlanetGameTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("CapturePlanetGameTutorial", 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "CapturePlanetGameTutorial");
                }
                break;
            // Unlike most cases, this one shows its popup without pausing.
            case TutorialType.ModuleSwipeCollect:
                if(PlayerPrefs.GetInt("ModuleSwipeCollectTutorial",0) == 0)
                {
                    PlayerPrefs.SetInt("ModuleSwipeCollectTutorial",1);
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "ModuleSwipeCollectTutorial");
                }
                break;
            case TutorialType.Quests:
                if (PlayerPrefs.GetInt("QuestsTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("QuestsTutorial",1);
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "QuestsTutorial");
                }
                break;
            case TutorialType.FirstScanner:
                if (PlayerPrefs.GetInt("FirstPlanetScannerTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("FirstPlanetScannerTutorial", 1);
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "FirstPlanetScannerTutorial");
                }
                break;
            case TutorialType.FirstPlanetComplete:
                if (PlayerPrefs.GetInt("FirstPlanetCompleteTutorial", 0) == 0)
                {
                    PlayerPrefs.SetInt("FirstPlanetCompleteTutorial", 1);
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "FirstPlanetCompleteTutorial");
                }
                break;
            // The key and the pooled item name differ, so both must be kept in step separately.
            // The pooled object must carry a UIAutoType.
            case TutorialType.FirstGameInfo:
                if (PlayerPrefs.GetInt("FirstGameInfo", 0) == 0)
                {
                    PlayerPrefs.SetInt("FirstGameInfo", 1);
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "FirstTimeGameInfo");
                    tut.GetComponent<UIAutoType>().Initialize();
                }
                break;
            case TutorialType.SurvivalMode:
                int survivalCount;
                // A counter rather than a flag: stored 0 becomes 1 and 1 becomes 2, then 2 < 2
                // fails, so this shows at most twice.
                if ( (survivalCount = PlayerPrefs.GetInt("SurvivalModeTutorial", 0)) < 2)
                {
                    PlayerPrefs.SetInt("SurvivalModeTutorial", survivalCount + 1);
                    Singleton<GameManager>.Instance.PauseGameWithoutMenu();
                    tut = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "SurvivalModeTutorial");
                }
                break;
        }
        return tut;
    }

    public void ShowTutorialHandAfter(GameObject target, HandType handType, float lifetime, float afterSeconds)
    {
        // The tween is used as a timer; the same-target check in ShowTutorialHand runs when it
        // fires, not when it is scheduled.
        LeanTween.value(this.gameObject, 0,1,afterSeconds).setOnComplete(()=>{ ShowTutorialHand(target,handType,lifetime);});
    }

    /// <summary>
    /// handTarget is set before the old hand is returned to the pool. The completion callback
    /// clears both fields, so the same target can receive a hand again later.
    /// </summary>
    public void ShowTutorialHand(GameObject target, HandType handType, float lifetime)
    {
        if (handTarget == target)
        {
            return;
        }
        handTarget = target;
        if (uiHandRef != null)
        {
            Singleton<GeneralPool>.Instance.returnItemToPool(uiHandRef);
            uiHandRef = null;
        }
        GameObject hand = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "UITutorialHand");
        uiHandRef = hand;
    
        PositionHand(target, hand);
        
        hand.GetComponent<UITutorialHand>().Initialize(target, handType,lifetime,()=>{uiHandRef = null;handTarget = null;});
    }

    /// <summary>
    /// Flies a pooled 120 by 120 RewardCard from one object's screen position to another's over 1
    /// second, then returns it to the pool. Because the tween ignores time scale, it still moves if
    /// the game is paused through timeScale.
    /// </summary>
    public void ShowIconMoveFromTo(GameObject from, GameObject to, string iconID)
    {
        GameObject card = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardCard");
        card.GetComponent<RewardCard>().Initialize(iconID, string.Empty);

        card.transform.SetParent(this.transform);
        card.transform.localScale = Vector3.one;
        Vector2 fPos = VELTEREL_Utilities.GetScreenPosForObject(from);

        card.transform.position = fPos;
        // The 'as' cast yields null unless the card's transform is a RectTransform, in which case
        // the next line throws.
        RectTransform rt = card.transform as RectTransform;
        rt.sizeDelta = new Vector2(120, 120);
        Vector2 tPos = VELTEREL_Utilities.GetScreenPosForObject(to);
        LeanTween.value(this.gameObject, (pos) => { rt.transform.position = pos; },
            fPos, tPos, 1).setOnComplete(() => { Singleton<GeneralPool>.Instance.returnItemToPool(card); }).setIgnoreTimeScale(true);



    }

    /// <summary>
    /// Parenting happens first; because SetParent keeps world scale by default, localScale is reset
    /// to one afterwards so the hand is not left scaled by the new parent.
    /// </summary>
    void PositionHand(GameObject target, GameObject hand)
    {
        hand.transform.SetParent(this.transform);
        Vector2 pos = VELTEREL_Utilities.GetScreenPosForObject(target);
        hand.transform.position = pos;
        hand.transform.localScale = Vector3.one;
    }
}
