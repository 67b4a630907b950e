/*
 * Shows the balance of one store good, named by itemID, on a slot and locks the slot when that
 * balance is zero or less. The slot refreshes on enable and whenever the store reports a balance
 * change for the same item. Clicking a locked slot opens the store on the Scanners tab.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIScannerSlot : MonoBehaviour,IPointerClickHandler {

	public Button slotButton;
	public Image slotImage;
	public Image slotIcon;
	public string itemID;
	public Text countText;

	bool isLocked;

	void OnEnable(){
		StoreVirtualGood.vgBalanceUpdated += HandlevgBalanceUpdated;
		CheckSlotAvailability();
	}

	void OnDisable(){
		StoreVirtualGood.vgBalanceUpdated -= HandlevgBalanceUpdated;
	}

	void HandlevgBalanceUpdated(string itemID, int itemCount)
	{
		// The parameter shadows the field, so this.itemID is the slot's own item; updates for
		// other items are ignored.
		if(itemID == this.itemID){
			CheckSlotAvailability();
		}
	}

	void CheckSlotAvailability(){
		
		int count = Singleton<Soomla.Store.norlavia.StoreInfoLocal>.Instance.GoodsBalances[itemID];

		countText.text = count.ToString();

		if(count > 0){ //if there is more than 0 of this item unlock
			UnlockSlot();
		}else{
			LockSlot();
		}
	}

	void LockSlot(){
		slotButton.interactable = false;
		// Image and icon take the button's own disabled tint by hand so they match its state.
		slotImage.color = slotButton.colors.disabledColor;
		slotIcon.color = slotButton.colors.disabledColor;
		isLocked = true;
	}

	void UnlockSlot(){
		slotButton.interactable = true;
		slotImage.color = slotButton.colors.normalColor;
		slotIcon.color = slotButton.colors.normalColor;
		isLocked = false;
	}

	public void OnPointerClick(PointerEventData eventData){
		GoToScannersTabIfLocked();
	}

	void GoToScannersTabIfLocked(){
		// Clicks on an unlocked slot do nothing here.
		if(isLocked){
			Singleton<GameManager>.Instance.OpenStoreWithTab(StoreUI.StoreTabs.Scanners);
		}
	}
}
