/*
 * Shows one virtual currency's balance in a UI Text, re-reading it on enable, on start and when
 * local store info finishes initializing. Balance updates for this currency animate the number
 * from its old to its new value, and updates for any other currency cause a plain re-read.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;
using Soomla.Store;
using Soomla.Store.norlavia;

public class CurrencyReader : MonoBehaviour {
	public Text Amount;
	public string CurrencyID;
	private int currAmount = 0;

	void OnEnable(){
        StoreInfoLocal.virtualCurrencyBalanceUpdated += HandlevirtualCurrencyBalanceUpdated;
        StoreInfoLocal.storeInfoLocalInitComplete += HandlestoreInfoLocalInitComplete;
		ReadCurrency();
	}

	void OnDisable(){
        StoreInfoLocal.virtualCurrencyBalanceUpdated -= HandlevirtualCurrencyBalanceUpdated;
        StoreInfoLocal.storeInfoLocalInitComplete -= HandlestoreInfoLocalInitComplete;
	}

	private void HandlestoreInfoLocalInitComplete(){
		currAmount = Singleton<StoreInfoLocal>.Instance.CurrencyBalances[CurrencyID];
		SetAmount(currAmount);
	}

	private void HandlevirtualCurrencyBalanceUpdated (VirtualCurrency vc, int balance, int amountAdded){
		if(vc.ItemId.Equals(CurrencyID)){
			currAmount = balance;
			// currAmount already holds the new balance, so this gives the old one. For example,
			// balance 150 with amountAdded 50 tweens from 100 to 150 over 0.7s.
			int previousAmount = currAmount - amountAdded;
			LeanTween.value(gameObject, SetAmount, (float)previousAmount, (float)balance, .7f).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
		}else{
			ReadCurrency();
		}
	}

	void Start(){
		ReadCurrency();
	}

	private void ReadCurrency(){
		// Until the store is initialized, the cached amount (0 at first) is shown.
		if(Singleton<Store>.Instance.storeInitialized){
			currAmount = StoreInventory.GetItemBalance(CurrencyID);
		}
		SetAmount(currAmount);
	}

	private void SetAmount(float value){
		// Tweened values are fractional, so they are floored: 123.8 shows "123".
		int amm = Mathf.FloorToInt(value);
		Amount.text = amm.ToString();
	}
}
