/*
 * Backs one store entry: Initialize fills its two texts and stores the item id, which Buy later
 * sends to the store.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreBuyHelper : MonoBehaviour {

	public Text PriceText;
	public Text DescriptionText;

	[SerializeField] string itemID;

	public void Initialize(string itemID, string priceText, string description){
		this.itemID = itemID;
		PriceText.text = priceText;
		DescriptionText.text = description;
	}

	public void Initialize(string productID, string priceText, string description, bool isPriceUnavailable){
		Initialize(productID, priceText, description);
	}

	public void Buy(){
		Soomla.Store.VirtualGood good;
		// Only a known good priced in a virtual item is bought from the in-game balance. Any other
		// id, including one missing from VirtualGoodsDict, goes through the market purchase.
		if(Singleton<Soomla.Store.norlavia.StoreInfoLocal>.Instance.VirtualGoodsDict.TryGetValue(itemID, out good) && good.PurchaseType is Soomla.Store.PurchaseWithVirtualItem){
			Singleton<Soomla.Store.norlavia.Store>.Instance.BuyVirtualItem(itemID);
		}else{
			Singleton<Soomla.Store.norlavia.Store>.Instance.BuyMarketItemWithID(itemID);
		}
	}
}
