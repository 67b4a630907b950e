/*
 * Fills the PowerUps tab with pooled StoreVirtualItem entries, one per frame, for goods bought
 * with another virtual item. Old entries are unloaded before the coroutine starts, and
 * loaderRoutine blocks a second load until the current one ends or the object is disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store.norlavia;

public class InAppVirtualGoodsLoader : MonoBehaviour {
	public GameObject virtualGoodsParent;
	private List<GameObject> virtualGoodsList = new List<GameObject>();
	private Coroutine loaderRoutine;

	void Awake(){
		StoreUITab.tabOpened += HandletabOpened;
	}

	void OnDisable(){
		loaderRoutine = null;
	}

	void OnDestroy(){
		StoreUITab.tabOpened -= HandletabOpened;
	}

	private void HandletabOpened(StoreUI.StoreTabs tabType){
		if(tabType == StoreUI.StoreTabs.PowerUps){
			if(loaderRoutine == null){
				UnloadProducts();
				loaderRoutine = StartCoroutine(LoadProducts());
			}	
		}
	}

	private IEnumerator LoadProducts(){
		List<Soomla.Store.VirtualGood> vgs = Singleton<StoreInfoLocal>.Instance.virtualGoods;
		for(int i = 0; i < vgs.Count; i++){
			try{
				var pwvi = vgs[i].PurchaseType as Soomla.Store.PurchaseWithVirtualItem;
				// Goods with any other purchase type are skipped; the price text shown is the
				// amount from PurchaseWithVirtualItem.
				if(pwvi != null){
					GameObject svi = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "StoreVirtualItem");
					svi.transform.SetParent(virtualGoodsParent.transform);
					svi.transform.localScale = Vector3.one;
					StoreBuyHelper sbh = svi.GetComponent<StoreBuyHelper>();
					
					if(sbh != null){
						sbh.Initialize(vgs[i].ItemId, pwvi.Amount.ToString(), vgs[i].Description);
						virtualGoodsList.Add(svi);
					}else{
						// An entry without StoreBuyHelper goes straight back to the pool.
						Singleton<GeneralPool>.Instance.returnItemToPool(svi);
					}
				}
			}catch(System.Exception e){
				Debug.Log(e.Message + e.Source);
			}
			yield return null;
		}
		loaderRoutine = null;
	}

	private void UnloadProducts(){
		for(int i = 0; i < virtualGoodsList.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(virtualGoodsList[i]);
		}
		virtualGoodsList.Clear();
	}
}
