/*
 * Turns StoreInfoLocal's argument-less balance signal into one vgBalanceUpdated event per entry in
 * GoodsBalances, carrying the good's id and balance, while this component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store.norlavia;

public class StoreVirtualGood : MonoBehaviour {

	public static event System.Action<string, int> vgBalanceUpdated;

	void OnEnable(){
		StoreInfoLocal.virtualGoodBalanceUpdated += HandlevirtualGoodBalanceUpdated;
	}

	void OnDisable(){
		StoreInfoLocal.virtualGoodBalanceUpdated -= HandlevirtualGoodBalanceUpdated;
	}

	void HandlevirtualGoodBalanceUpdated(){
		foreach(KeyValuePair<string, int> good in Singleton<StoreInfoLocal>.Instance.GoodsBalances){
			if(vgBalanceUpdated != null){
				vgBalanceUpdated(good.Key, good.Value);
			}
		}
	}
}
