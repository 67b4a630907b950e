/*
 * Runs the panel for one selected planet. PlanetEntered reads the planet's unlock and capture
 * flags from GameDataManager. It then shows either the unlock button or, once the planet is
 * unlocked and captured, the scan button and a pooled stage menu for each stage. Buying an unlock
 * spends coins and raises planetUnlocked, and a capture message later enables scanning and builds
 * the stage menus. Entering scan mode fades the panel out and opens a pooled scan canvas, whose
 * closing message fades it back in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlanetUI : MonoBehaviour, IReset {

    public delegate void PlanetExitEvent();
    public static event PlanetExitEvent exitPlanet;

    public delegate void PlanetUIEvent(string planetName);
    public static event PlanetUIEvent enterScanMode;
    public static event PlanetUIEvent exitScanMode;

    public Text PlanetNameText;
    public Text PlanetUnlockValueText;
    public GameObject UnlockButtonObj;
    public GameObject CapturePlanetButtonObj;
    public Button ScanButton;
    public Text PlanetDifficultyText;

    CanvasScaler scaler;
    CanvasGroup canvasGroup;

    List<GameObject> StageMenus;
    string planetID;
    Planet selectedPlanetScript;

    public static event System.Action<string> planetUnlocked;

    void Awake() {
        scaler = GetComponent<CanvasScaler>();
        canvasGroup = GetComponent<CanvasGroup>();
        StageMenus = new List<GameObject>();
    }

    /// <summary>
    /// Subscriptions follow the object's active state, so a pooled panel that sits inactive reacts
    /// to no capture or scan-close messages.
    /// </summary>
    void OnEnable() {
        PlanetScanningScript.closingScanUI += HandleclosingScanUI;
        CapturePlanet.planetCaptured += HandleplanetCaptured;
    }

    void OnDisable() {
        PlanetScanningScript.closingScanUI -= HandleclosingScanUI;
        CapturePlanet.planetCaptured -= HandleplanetCaptured;
    }

    void HandleplanetCaptured() {
        SetScanButtonInteractable();
        StartCoroutine(SetStageMenus());
        CapturePlanetButtonObj.SetActive(false);
    }

    void HandleclosingScanUI(GameObject obj) {
        ExitScanMode();
    }

    public void ResetToDefaults() {
        for(int i = 0 ; i < StageMenus.Count ; i++ ) {
            Singleton<GeneralPool>.Instance.returnItemToPool(StageMenus[i]);
        }
        StageMenus.Clear();
    }

    public void ExitPlanetUI() {
        if(exitPlanet != null) {
            exitPlanet();
        }
        Singleton<GeneralPool>.Instance.returnItemToPool(this.gameObject);
    }

    /// <summary>
    /// The stored flags give three outcomes. If the planet is not unlocked, only the unlock button
    /// shows. If it is unlocked and captured, scanning is enabled (when the planet allows it) and
    /// stage menus are built. If it is unlocked but not captured, the scan, unlock and capture
    /// controls all stay off.
    /// </summary>
    public void PlanetEntered(Planet planetScript) {
        selectedPlanetScript = planetScript;

        planetID = selectedPlanetScript.planetClass.ID;
        if(PlanetNameText != null ) {
            PlanetNameText.text = planetID;
        }

        ScanButton.interactable = false;
        UnlockButtonObj.SetActive(false);
        CapturePlanetButtonObj.SetActive(false);

        // Difficulty is looked up through the global CurrentGame.currentPlanet index mapped by
        // MyUniverse.PlanetTagValues, not through planetScript.
        PlanetDifficultyText.text = Singleton<PlanetSystemDetails>.Instance.GetPlanet(MyUniverse.PlanetTagValues[((int)CurrentGame.currentPlanet)]).difficultyText;
        PlanetUnlockValueText.text = selectedPlanetScript.planetClass.unlockCost.ToString();
        bool unlockStatus = Singleton<GameDataManager>.Instance.GetPlanetUnLockStatus(planetID);
        bool captureStatus = Singleton<GameDataManager>.Instance.GetPlanetCaptureStatus(planetID);
        if( !unlockStatus ) {
             UnlockButtonObj.SetActive(true);
        } else if( unlockStatus && captureStatus ) {
            if( selectedPlanetScript.CanScan ) {
                SetScanButtonInteractable();
            }
            StartCoroutine(SetStageMenus());
        }
    }

    /// <summary>
    /// Places one menu per stage, one per frame. The stage's world position is projected with
    /// Camera.main, that raw pixel position picks the corner variant, and only then is it converted
    /// with the CanvasScaler into the anchored position.
    /// </summary>
    public IEnumerator SetStageMenus() {
        GameObject[] stageMenuObjects = selectedPlanetScript.Stages;
        GameObject stageMenu = null;
        RectTransform menuTransform = null;
        Vector2 stageMenuScreenPos;

        for(int i = 0 ; i < stageMenuObjects.Length ; i++) {
            yield return null;
            stageMenuScreenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, stageMenuObjects[i].transform.position);
            // The quadrant must be chosen before scaling, because GetAppropriateStageMenu compares
            // against raw Screen pixel sizes.
            stageMenu = GetAppropriateStageMenu(stageMenuScreenPos);
            stageMenuScreenPos = VELTEREL_Utilities.GetScaledScreenPos(stageMenuScreenPos ,scaler);
            stageMenu.GetComponent<StageMenu>().Initialize(planetID, i);

            menuTransform = (RectTransform)stageMenu.transform;
            menuTransform.SetParent(this.transform);
            menuTransform.localScale = new Vector3(1, 1, 1);
            menuTransform.anchoredPosition = stageMenuScreenPos;
            StageMenus.Add(stageMenu);
        }
        canvasGroup.interactable = false;
        yield return null;
        canvasGroup.interactable = true;
    }

    /// <summary>
    /// On a 1920x1080 screen, a stage at (500, 800) has x &lt;= 960 and y &gt; 540, so it gets
    /// StageMenuTL. A point exactly on a half line counts as left or bottom, and the halves use
    /// integer division.
    /// </summary>
    GameObject GetAppropriateStageMenu(Vector2 stageMenuScreenPos) {
        if(stageMenuScreenPos.x <= Screen.width / 2) {
            if(stageMenuScreenPos.y <= Screen.height / 2) {
                return Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "StageMenuBL");
            } else {
                return Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "StageMenuTL");
            }
        } else {
            if(stageMenuScreenPos.y <= Screen.height / 2) {
                return Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "StageMenuBR");
            } else {
                return Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "StageMenuTR");
            }
        }
    }

    void SetScanButtonInteractable() {
        ScanButton.interactable = true;
    }

	/// <summary>
	/// Marks the planet unlocked but leaves its capture flag untouched, so the next PlanetEntered
	/// for an uncaptured planet shows no buttons.
	/// </summary>
	void UnlockPlanet () {
        Singleton<GameDataManager>.Instance.SetPlanetUnLockStatus(true, planetID);
        UnlockButtonObj.SetActive(false);
        CapturePlanetButtonObj.SetActive(false);
        if(planetUnlocked != null) { 
            planetUnlocked(planetID);
        }
        CapturePlanet.PlanetCaptureEvent();

        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_PLANETS_UNLOCKED", 1);

        Singleton<UISystem>.Instance.ShowGenericUINotification("Planet Unlocked:" + planetID, UISystem.NotificationLocation.Top);
	}

    /// <summary>
    /// Coins are taken before UnlockPlanet runs. With a cost of 500 and exactly 500 coins the check
    /// passes and leaves 0. When coins are short, a popup opens and then the store.
    /// </summary>
    public void CheckUnlockPlanet() {
        int planetCost = selectedPlanetScript.planetClass.unlockCost;
        if(Singleton<ResourceManager>.Instance.Coins >= planetCost) {
            Singleton<ResourceManager>.Instance.TakeCoins(planetCost);
            UnlockPlanet();
        } else {
            Singleton<UISystem>.Instance.OpenPopUpInfo("Not enough Coins!");
            Singleton<GameManager>.Instance.OpenStore();
        }
    }

    /// <summary>
    /// Clears both stored flags only; the visible buttons and stage menus are not refreshed here.
    /// </summary>
    public void LockPlanet() {
        Singleton<GameDataManager>.Instance.SetPlanetUnLockStatus(false, planetID);
        Singleton<GameDataManager>.Instance.SetPlanetCaptureStatus(false, planetID);
    }

    /// <summary>
    /// Input is disabled at once, then alpha tweens to 0 over 0.5 s. The scan canvas is taken from
    /// the pool only when that fade completes.
    /// </summary>
    public void EnterScanMode() {
        if(enterScanMode != null) {
            enterScanMode(planetID);
        }
        canvasGroup.interactable = false;

        GameObject scanCanvas = null;
        LeanTween.value(this.gameObject, (float val) => {
            canvasGroup.alpha = val;
        }, canvasGroup.alpha, 0.0f, 0.5f).setOnComplete(() =>{
             scanCanvas = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PlanetScanCanvas");
            scanCanvas.GetComponent<PlanetScanningScript>().Initialize(planetID, selectedPlanetScript, selectedPlanetScript.ScanModeFirstTime);
        });
    }

    /// <summary>
    /// Alpha tweens back toward 1 over 0.5 s, but interactable is restored immediately, before the
    /// fade ends.
    /// </summary>
    public void ExitScanMode() {
        LeanTween.value(this.gameObject, (float val) => {
            canvasGroup.alpha = val;
        }, canvasGroup.alpha, 1.0f, 0.5f);
        canvasGroup.interactable = true;
        if(exitScanMode != null) {
            exitScanMode(planetID);
        }
    }
}
