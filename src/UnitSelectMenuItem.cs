/*
 * Drives one tile of a unit list, used either in the selection menu or as a plain item that only
 * shows details. Initialize binds it to a unit, renames the GameObject to the unit name so
 * name-matched events can find it, and sets its lock state from XP level and premium ownership. In
 * selection mode a click on a free, unlocked tile marks it and raises unitSelected. Every click
 * raises loadUnitDetails, which all enabled tiles hear, so only the clicked one shows its
 * SelectIndicator.
 */
using UnityEngine;

using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;

public class UnitSelectMenuItem : MonoBehaviour, IReset, IPointerClickHandler
{
	public enum ItemType{UnitSelectMenuItem,
		NormalUnitItem
	}

	public GameObject background;
	public GameObject CheckMark;
	public GameObject Lock;
	public GameObject XPTag;
	public GameObject PremiumTag;

	public GameObject SelectIndicator;
	public Image InfoButtonBG;
	
	UnitWeapon unit;
	public ItemType type;
	public Image icon;
	public Text UnlockedAtXPLevelText;
	public Image CurrentUPGLevelIcon;

	Button but;
	Image bg;

	/// <summary>
	/// canSelect goes false once every pick is made and back to true on any returned unit; locked
	/// mirrors the Lock icon.
	/// </summary>
	bool canSelect = true;
	bool selected;
	bool locked;

	public static event Action<GameObject, Action<GameObject>> unitSelected;
	public delegate void LoadUnitDetails(GameObject unit);
	public delegate void UnitSelected(GameObject unit);
	public static event LoadUnitDetails loadUnitDetails;
	public static event LoadUnitDetails loadJustTheDetailsOfUnit;

	void Awake ()
	{
		bg = background.GetComponent<Image>();
		but = gameObject.GetComponent<Button>();
	}

	void OnEnable ()
	{
		LevelUI.returnSelectedUnit += HandlereturnSelectedUnit;
		UnitSelectMenu.unitSelectComplete += HandleunitSelectComplete;
		loadUnitDetails += HandleloadUnitDetails;
		UpgradeChainItem.refreshUpgradeChain += HandlerefreshUpgradeChain;

		//If player purchases at the end of MarketMenu, recheck and update the bits
		ResourceManager.marketItemPurchased += HandlemarketItemPurchased;
	}

	void OnDisable ()
	{
		LevelUI.returnSelectedUnit -= HandlereturnSelectedUnit;
		UnitSelectMenu.unitSelectComplete -= HandleunitSelectComplete;
		loadUnitDetails -= HandleloadUnitDetails;
		UpgradeChainItem.refreshUpgradeChain -= HandlerefreshUpgradeChain;
		ResourceManager.marketItemPurchased -= HandlemarketItemPurchased;
	}

	void HandlemarketItemPurchased ()
	{
		Debug.Log("Market item purchased, rechecking for lock");
		// Re-runs the lock check one second later through Unity's Invoke, so a purchase can unlock
		// tiles already on screen.
		Invoke("CheckForLock", 1f);
	}

	void HandlerefreshUpgradeChain (UpgradeChain.UnitUpgradeLevel level, int rank, string unitName)
	{
		// The GameObject name is the unit name set by Initialize, so only that unit's tile updates
		// its icon.
		if(gameObject.name.Equals(unitName))
		{
			CurrentUPGLevelIcon.sprite = GameManager.Instance.GetIconForUpgradeLevel(GameDataManager.Instance.GetUnitUpgradeLevel(unitName));
		}
	}

	void HandleloadUnitDetails (GameObject unit)
	{
		if(unit == gameObject)
		{
			SelectIndicator.SetActive(true);
		}
		else
		{
			SelectIndicator.SetActive(false);
		}
	}

	void HandleunitSelectComplete (GameObject defendButton)
	{
		// Unpicked tiles grey both background and icon while picked ones keep a normal icon, so
		// the final choice stays visible.
		bg.color = but.colors.disabledColor;
		if(!selected)
			icon.color = but.colors.disabledColor;
		canSelect = false;
	}

	void HandlereturnSelectedUnit(string unitName)
	{
		// The returned unit's tile is unpicked; other unpicked, unlocked tiles undo the completion
		// greying, while a picked tile of another name keeps its disabled background.
		if(selected && gameObject.name == unitName)
		{
			selected = false;
			CheckMark.SetActive(false);
			bg.color = but.colors.normalColor;
		}
		else
		if(!selected && !locked)//only if not locked
		{
			bg.color = but.colors.normalColor;
			icon.color = Color.white;
		}
		canSelect = true;
	}

	public void OnPointerClick(PointerEventData data)
	{
		if(type == ItemType.UnitSelectMenuItem)
		{
			// Picked, locked or blocked tiles still show details but cannot be picked;
			// loadUnitDetails always has this tile's own handler while it is enabled, since
			// OnEnable subscribes it.
			if(selected || locked || !canSelect)
			{
				loadUnitDetails(gameObject);
			}
			else
			if(!selected && !locked && canSelect)
			{
				CheckMark.SetActive(true);
				loadUnitDetails(gameObject);
				selected = true;

				//color adjustments
				bg.color = but.colors.disabledColor;
				// The receiver passes back the slot it assigned, and the tile then shows its icon
				// moving there.
				if(unitSelected != null)
					unitSelected(gameObject, delegate(GameObject assignedSlot) 
					{
						ShowIndication(gameObject, assignedSlot);
					});
			}
		}
		else
		if(type == ItemType.NormalUnitItem)
		{
			loadUnitDetails(gameObject);
		}

		AudioManager.Instance.PlayAudioClip("ui_select", 0.75f, false, false, LeanTweenType.linear);
	}
	void ShowIndication (GameObject from, GameObject to)
	{
		UITutorialSystem.Instance.ShowIconMoveFromTo(from, to, gameObject.name);
	}

	public void Initialize (string unitName, ItemType itemType)
	{
		unit = UnitDetails.Instance.GetUnitWeapon(unitName);

		gameObject.name = unitName;
		type = itemType;
		icon.sprite = SpritesManager.Instance.GetIconForUnit(unitName);
		CheckForLock();
		CurrentUPGLevelIcon.sprite = GameManager.Instance.GetIconForUpgradeLevel(GameDataManager.Instance.GetUnitUpgradeLevel(unitName));
		
		SelectIndicator.SetActive(false);
	}

	void CheckForLock ()
	{
		if(unit != null)
		{
			DisableXPLock();
			DisablePremiumTag();
			// Clears tags and lock first so each recheck starts clean; for example,
			// UnlockedAtXPLevel 5 with CurrLevel 3 locks the tile and shows 5 on the XP tag.
			LockItem(false);
			if(ProgressionManager.Instance.CurrLevel < unit.UnlockedAtXPLevel)
			{
				LockItem(true);
				EnableXPLock();
			}
			if(unit.isPremium)
			{
				EnablePremiumTag();
				// A premium unit stays locked while the store balance of the premium item is zero
				// or less, even when the XP level is met.
				if(ResourceManager.Instance.GetSoomlaStoreItemBalance(Soomla.Store.norlavia.StoreAssets.GO_PREMIUM_ID) <= 0)
				{
					LockItem(true);
				}
			}
		}
		else
		{
			LockItem(true);
		}
	}

	void LockItem (bool isLocked)
	{
		Lock.SetActive(isLocked);
		locked = isLocked;
		if(isLocked)
			bg.color = but.colors.disabledColor;
		else
			bg.color = Color.white;
	}

	void EnableXPLock()
	{
		XPTag.SetActive(true);
		UnlockedAtXPLevelText.text = unit.UnlockedAtXPLevel.ToString();
	}

	void EnablePremiumTag()
	{
		PremiumTag.SetActive(true);
	}
	
	void DisablePremiumTag ()
	{
		PremiumTag.SetActive(false);
	}

	void DisableXPLock ()
	{
		XPTag.SetActive(false);
	}

	public void OpenPremiumPackTab ()
	{
		GameManager.Instance.OpenStoreWithTab(StoreUI.StoreTabs.GoPremium);
	}

	public void GetDescription ()
	{
		if(loadUnitDetails != null)
			loadUnitDetails(gameObject);
	}
	public void LoadJustTheUnitDetails ()
	{
		// Listeners of loadJustTheDetailsOfUnit take precedence; with none, the generic info menu
		// shows the details.
		if(loadJustTheDetailsOfUnit != null)
		{
			loadJustTheDetailsOfUnit(gameObject);
		}
		else
		if(unit != null)
		{
			UISystem.Instance.ShowUIInfoMenu(unit.Name, unit.Description);
		}
	}

	public void ResetToDefaults ()
	{
		canSelect = true;
		selected = false;
		locked = false;
		unit = null;
		CheckMark.SetActive(false);
		SelectIndicator.SetActive(false);
		Lock.SetActive(false);

		bg.color = but.colors.normalColor;
		icon.color = Color.white;

		// The generic name stops a reused tile from matching name-based events for its old unit.
		gameObject.name = "UnitSelectMenuItem";
		icon.sprite = SpritesManager.Instance.GetEmptySprite ();
	}

}
