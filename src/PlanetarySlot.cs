/*
 * Shows one entry in the scrolling list of planetary systems and decides what a click on it does.
 * A slot set up with a system ID is locked until the premium item is owned (for premium systems)
 * and the required XP level is reached. A slot set up with a level goes straight to that level.
 * Every frame the slot shrinks the farther it sits from the horizontal centre of the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Soomla.Store;
using Soomla.Store.norlavia;

public class PlanetarySlot : MonoBehaviour {
    public string PlanetarySystemID;
    public GameObject LockObject;
    public GameObject GoPremiumObj;
    public Text unlockLevelText;
    public Text SystemNameText;
    public RawImage BG;
    public DynamicBackground dbgScript;

    [SerializeField]
    Vector2 midPoint;

    RectTransform RT;
    Vector2 pos;

    float origWidth;
    float origHeight;

    float scaleLimit = 0.3f;
    float scaleUnit = 400.0f;

    float dist;
    float scale;
    float tempDist;

    Button button;

    public bool isLocked;

	void Awake () {
        RT = (RectTransform)this.transform;
        midPoint = new Vector2(Screen.width / 2, Screen.height / 2);
        button = this.gameObject.GetComponent<Button>();
	}

    void OnEnable() {
        PlanetarySlotScroller.slotsDragStarted += HandleslotsDragStarted;
        PlanetarySlotScroller.slotLockedTo += HandleslotLockedTo;
        StoreEvents.OnMarketPurchase += onMarketPurchase;
    }

    void OnDisable() {
        PlanetarySlotScroller.slotsDragStarted -= HandleslotsDragStarted;
        PlanetarySlotScroller.slotLockedTo -= HandleslotLockedTo;                
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
    }

    /// <summary>
    /// Any store purchase re-runs the lock check, so a premium slot can change state once the
    /// premium item is bought.
    /// </summary>
    public void onMarketPurchase(PurchasableVirtualItem pvi,  string payLoad, Dictionary<string,string> extra) {
        CheckForLock();
    }

    /// <summary>
    /// Only the slot the scroller settled on gets its button back; drag start switches every slot's
    /// button off.
    /// </summary>
    void HandleslotLockedTo(GameObject slot) {
        if( slot == this.gameObject ) {
            button.interactable = true;
        }
    }

    void HandleslotsDragStarted() {
        button.interactable = false;
    }

    public void Initialize(string systemID) {
        PlanetarySystemID = systemID;
        SystemNameText.text = systemID;
        dbgScript.Initialize(systemID);
        CheckForLock();
    }

    public void Initialize(string name, Constants.GameLevels levelToLoad) {
        SystemNameText.text = name;
        unlockLevelText.text = "-";
        dbgScript.Initialize(name);
        ApplyLevelLoadParams(levelToLoad);
    }

    /// <summary>
    /// RemoveAllListeners comes first because a pooled slot may still carry listeners from an
    /// earlier setup.
    /// </summary>
    void ApplyLevelLoadParams(Constants.GameLevels levelToLoad) {
        isLocked = false;
        LockObject.SetActive(false);
        GoPremiumObj.SetActive(false);
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => 
            LoadLevel(levelToLoad));
    }

    /// <summary>
    /// Listeners and lock icons are cleared first, then rebuilt. An unknown system ID ends locked
    /// with no click listener. An unowned premium system is locked, its click opens the store's
    /// premium tab, and the XP check is skipped. Otherwise the XP rule decides: requiring 5 with
    /// CurrLevel 3 locks the slot and greys BG. LoadLevel is still attached, and a locked click
    /// opens the XP info instead.
    /// </summary>
    void CheckForLock() {
        LockObject.SetActive(false);
        GoPremiumObj.SetActive(false);
        button.onClick.RemoveAllListeners();
        NORLAVIA_PlanetarySystem planetarySystem = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystem(PlanetarySystemID);

        if(planetarySystem != null) {
            int unlockLevel = planetarySystem.XPLevelRequired;
            unlockLevelText.text = unlockLevel.ToString();


            isLocked = false;
            if(planetarySystem.isPremium) {
                GoPremiumObj.SetActive(true);
                if(StoreInventory.GetItemBalance(StoreAssets.GO_PREMIUM_ID) > 0) {
                    isLocked = false;
                    LockObject.SetActive(false);
                 } else {
                    isLocked = true;
                    LockObject.SetActive(true);
                    button.onClick.AddListener(OpenPremiumPackTab);
                }
            }

            if(!isLocked) {
                if(Singleton<ProgressionManager>.Instance.CurrLevel >= unlockLevel) {
                    isLocked = false;
                } else {
                    isLocked = true;
                }

                if(isLocked) {
                    LockObject.SetActive(true);
                    BG.color = button.colors.disabledColor;
                } else {
                    LockObject.SetActive(false);
                    BG.color = Color.white;
                }
                button.onClick.AddListener(LoadLevel);
            }
        } else {
            isLocked = true;
        }
    }

    /// <summary>
    /// Shrink is |offset| / 1.7 / 400, capped at 0.3. A slot 85 px from centre gets 50/400 = 0.125,
    /// so scale 0.875. At 340 px the result of 0.5 is capped, giving scale 0.7. The cap is reached
    /// from about 204 px, before the 400 clamp can matter.
    /// </summary>
    void Update() {
        // A null camera maps the world position straight to screen pixels.
        pos = RectTransformUtility.WorldToScreenPoint(null, this.RT.position);
        dist = pos.x - midPoint.x;
        tempDist = Mathf.Abs(dist / 1.7f);
        if(tempDist > scaleUnit) {
            tempDist = scaleUnit;
        }
        scale = tempDist / scaleUnit;
        if(scale > scaleLimit) {
            scale = scaleLimit;
        }
        this.RT.localScale = new Vector3(1 - scale, 1 - scale, 1 - scale);
    }

    void OpenPremiumPackTab() {
        Singleton<GameManager>.Instance.OpenStoreWithTab(StoreUI.StoreTabs.GoPremium);
    }

    void OpenWaysToGainXPInfo() {
        Dictionary<string,string> info = Singleton<UniverseInfo>.Instance.GetInfo("WaysToGainXP");
        Singleton<UISystem>.Instance.ShowUIInfoMenu(info["Heading"], info["Info"]);
    }

    void LoadLevel(Constants.GameLevels level) {
        Singleton<LevelLoader>.Instance.LoadLevel(level, true);
    }

    /// <summary>
    /// Passes the system through CurrentGame.currentSystemID, since the scene loaded is the same
    /// for every system.
    /// </summary>
    public void LoadLevel() {
        if(!isLocked) {
            CurrentGame.currentSystemID = this.PlanetarySystemID;
            Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System, true);
        } else {
            OpenWaysToGainXPInfo();
        }
    }
}
