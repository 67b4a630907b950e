// Stand-in for Soomla Store's StoreInventory: a local economy whose balances live in PlayerPrefs; market purchases go to the billing stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public static class StoreInventory
	{
		public static int GetItemBalance(string itemId)
		{
			return PlayerPrefs.GetInt(BalanceKey(itemId), 0);
		}

		public static void GiveItem(string itemId, int amount)
		{
			VirtualItem item = StoreInfo.GetItemByItemId(itemId);
			VirtualCurrencyPack currencyPack = item as VirtualCurrencyPack;
			if (currencyPack != null)
				ChangeBalance(currencyPack.CurrencyItemId, (long)currencyPack.CurrencyAmount * amount);
			else
				ChangeBalance(itemId, amount);
		}

		public static void TakeItem(string itemId, int amount)
		{
			ChangeBalance(itemId, -(long)amount);
		}

		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem pvi = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
			// This stub throws a plain Exception, while Soomla throws its own exception types.
			if (pvi == null)
				throw new Exception("Soomla: no purchasable item with id " + itemId);

			PurchaseWithVirtualItem withItem = pvi.PurchaseType as PurchaseWithVirtualItem;
			if (withItem != null)
			{
				StoreEvents.OnItemPurchaseStarted(pvi);
				if (!withItem.CanAfford())
					throw new Exception("Soomla: insufficient funds, " + itemId + " costs " + withItem.Amount + " " + withItem.TargetItemId);
				TakeItem(withItem.TargetItemId, withItem.Amount);
				GiveItem(itemId, 1);
				StoreEvents.OnItemPurchased(pvi, "");
				return;
			}

			StoreEvents.OnMarketPurchaseStarted(pvi);
			// The BillingApproves flag settles the purchase at once, while Soomla's market
			// purchase goes through the store's billing flow and answers later.
			if (!SoomlaStore.BillingApproves)
			{
				StoreEvents.OnMarketPurchaseCancelled(pvi);
				return;
			}
			GiveItem(itemId, 1);
			if (pvi is LifetimeVG) SoomlaStore.owned.Add(itemId);
			StoreEvents.OnMarketPurchase(pvi, "", new Dictionary<string, string>());
		}

		static void ChangeBalance(string itemId, long amount)
		{
			int balance = GetItemBalance(itemId);
			int newBalance = (int)Math.Max(0, Math.Min(int.MaxValue, balance + amount));
			PlayerPrefs.SetInt(BalanceKey(itemId), newBalance);

			VirtualItem item = StoreInfo.GetItemByItemId(itemId);
			if (item is VirtualCurrency)
				StoreEvents.OnCurrencyBalanceChanged((VirtualCurrency)item, newBalance, newBalance - balance);
			else if (item is VirtualGood)
				StoreEvents.OnGoodBalanceChanged((VirtualGood)item, newBalance, newBalance - balance);
		}

		static string BalanceKey(string itemId)
		{
			return "soomla.balance." + itemId;
		}
	}
}
