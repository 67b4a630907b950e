/*
 * Holds the store's tab list. Initialize re-enables every tab, undoing earlier DisableTab calls,
 * and then opens the requested tab, found by its tabType.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreUI : MonoBehaviour {

	public enum StoreTabs {
		Store,
		Weapons,
		PowerUps,
		Scanners,
		CoinPacks,
		GoPremium
	}

	public List<StoreUITab> Tabs;

	public void Initialize(StoreTabs defaultTab){
		for(int i = 0; i < Tabs.Count; i++){
			Tabs[i].gameObject.SetActive(true);
		}
		GetTab(defaultTab).OpenTab();
	}

	public void DisableTab(StoreTabs tab){
		GetTab(tab).gameObject.SetActive(false);
	}

	public void CloseStore(){
		Singleton<GameManager>.Instance.CloseStore();
	}

	StoreUITab GetTab(StoreTabs tab){
		return Tabs.Find(t => t.tabType == tab);
	}
}
