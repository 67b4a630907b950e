/*
 * Fills a store tab with pooled StoreMarketItem entries for in-app products of the configured
 * marketItemType. Opening CoinPacks starts a load for a CurrencyPack loader, and opening Scanners
 * starts one for a MarketItem loader. While a load runs, loaderRoutine stays set, so repeated tab
 * opens do not start a second one. Each load returns the earlier entries to the pool, then builds
 * one entry per product ID per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store.norlavia;

public class InAppMarketProductLoader : MonoBehaviour {
	
	public GameObject ProductItemsParent;

	public StoreAssets.InAppProductType marketItemType;
	public List<string> idsToExclude;

	private List<string> productIDS;
	private List<GameObject> storeItemsList = new List<GameObject>();
	private Coroutine loaderRoutine=null;

	void Awake(){
		StoreUITab.tabOpened += HandletabOpened;
	}

	void OnDisable(){
		// Deactivating the object stops its coroutines before they clear loaderRoutine; resetting
		// it here keeps later tab opens from being ignored.
		loaderRoutine = null;
	}

	void OnDestroy(){
		StoreUITab.tabOpened -= HandletabOpened;
	}

	private void HandletabOpened(StoreUI.StoreTabs tabType){
		
		if(tabType == StoreUI.StoreTabs.CoinPacks && marketItemType == StoreAssets.InAppProductType.CurrencyPack){
			if(loaderRoutine == null){
				loaderRoutine = StartCoroutine(LoadProducts());
			}	
		}else if(tabType == StoreUI.StoreTabs.Scanners && marketItemType == StoreAssets.InAppProductType.MarketItem){
			if(loaderRoutine == null){
				loaderRoutine = StartCoroutine(LoadProducts());
			}	
		}
	}
	
	private IEnumerator LoadProducts(){
		yield return new WaitForSeconds(0.2f);
		// Earlier entries go back to the pool first, so a reopened tab lists each product once.
		UnLoadProducts();
		yield return null;

		productIDS = LoadProductIDs(marketItemType);
		
		for(int i = 0; i < productIDS.Count; i++){

			if(!idsToExclude.Contains(productIDS[i])){
				try{
					var pvi = Soomla.Store.StoreInfo.GetPurchasableItemWithProductId(productIDS[i]);
					if(pvi != null){
						var mi = (pvi.PurchaseType as Soomla.Store.PurchaseWithMarket).MarketItem;
						GameObject storeItem = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "StoreMarketItem");
						storeItem.transform.SetParent(ProductItemsParent.transform);
						storeItem.transform.SetAsLastSibling();
						// Reparenting keeps world scale by default, so the local scale is reset
						// after the entry is moved to the end.
						storeItem.transform.localScale = Vector3.one;
						StoreBuyHelper sbh = storeItem.GetComponent<StoreBuyHelper>();
						
						if(sbh != null){
							// An empty price string gets the label "Get It" with the item Name and
							// the true flag; otherwise the market price and description are shown.
							if(mi.MarketPriceAndCurrency.Equals(string.Empty)){
								sbh.Initialize(productIDS[i], "Get It", pvi.Name, true);
							}else{
								sbh.Initialize(productIDS[i], mi.MarketPriceAndCurrency, mi.MarketDescription);
							}
							storeItemsList.Add(storeItem);
						}else{
							Singleton<GeneralPool>.Instance.returnItemToPool(storeItem);
						}
					}
				}catch(System.Exception e){
					Debug.Log(e.Message);
				}			
			}
			yield return null;
		}
		loaderRoutine = null;
	}
	
	private List<string> LoadProductIDs(StoreAssets.InAppProductType type){
		switch(type){
		case StoreAssets.InAppProductType.CurrencyPack:
			return Singleton<StoreInfoLocal>.Instance.GetCurrencyPackIDS();
		case StoreAssets.InAppProductType.MarketItem:
			return Singleton<StoreInfoLocal>.Instance.GetMarketPurchasableVirtualGoodIDS();
		default:
			return new List<string>(); // return empty list
		}
	}

	private void UnLoadProducts(){
		for(int i = 0; i < storeItemsList.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(storeItemsList[i]);
		}
		storeItemsList.Clear();
	}

}
