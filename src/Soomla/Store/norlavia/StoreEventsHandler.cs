/*
 * Routes SOOMLA store events to game code while this singleton's component is enabled. OnEnable
 * and OnDisable attach and detach the same sixteen handlers, so subscriptions follow the
 * component's enabled state. When the store reports initialization, StoreInfoLocal is initialized
 * and the object is unregistered from the splash screen. Refunds remove one unit of the item, and
 * non-zero currency or good balance changes are forwarded to StoreInfoLocal. The remaining
 * handlers have empty bodies.
 */
using UnityEngine;
using Soomla.Store;

namespace Soomla.Store.norlavia
{
	public class StoreEventsHandler : Singleton<StoreEventsHandler> 
	{	
	
		/// <summary>
		/// Paired with OnDisable, so a disabled handler stops receiving events, and re-enabling
		/// does not subscribe twice, because OnDisable has already detached every handler.
		/// </summary>
		void OnEnable()
		{
			StoreEvents.OnMarketPurchase +=  onMarketPurchase; 
			StoreEvents.OnMarketRefund +=  onMarketRefund;
			StoreEvents.OnItemPurchased +=  onItemPurchased;
			StoreEvents.OnGoodEquipped +=  onGoodEquipped;
			StoreEvents.OnGoodUnEquipped +=  onGoodUnequipped;
			StoreEvents.OnGoodUpgrade +=  onGoodUpgrade;
			StoreEvents.OnBillingSupported +=  onBillingSupported;
			StoreEvents.OnBillingNotSupported +=   onBillingNotSupported;
			StoreEvents.OnMarketPurchaseStarted +=  onMarketPurchaseStarted; 
			StoreEvents.OnItemPurchaseStarted +=  onItemPurchaseStarted;
			StoreEvents.OnCurrencyBalanceChanged +=  onCurrencyBalanceChanged;
			StoreEvents.OnGoodBalanceChanged +=  onGoodBalanceChanged;
			StoreEvents.OnMarketPurchaseCancelled +=  onMarketPurchaseCancelled;
			StoreEvents.OnRestoreTransactionsStarted +=  onRestoreTransactionsStarted;
			StoreEvents.OnRestoreTransactionsFinished +=  onRestoreTransactionsFinished; 
			StoreEvents.OnSoomlaStoreInitialized +=  onSoomlaStoreInitialized;
		}

		void OnDisable()
		{
			StoreEvents.OnMarketPurchase -=  onMarketPurchase; 
			StoreEvents.OnMarketRefund -=  onMarketRefund;
			StoreEvents.OnItemPurchased -=  onItemPurchased;
			StoreEvents.OnGoodEquipped -=  onGoodEquipped;
			StoreEvents.OnGoodUnEquipped -=  onGoodUnequipped;
			StoreEvents.OnGoodUpgrade -=  onGoodUpgrade;
			StoreEvents.OnBillingSupported -=  onBillingSupported;
			StoreEvents.OnBillingNotSupported -=   onBillingNotSupported;
			StoreEvents.OnMarketPurchaseStarted -=  onMarketPurchaseStarted; 
			StoreEvents.OnItemPurchaseStarted -=  onItemPurchaseStarted;
			StoreEvents.OnCurrencyBalanceChanged -=  onCurrencyBalanceChanged;
			StoreEvents.OnGoodBalanceChanged -=  onGoodBalanceChanged;
			StoreEvents.OnMarketPurchaseCancelled -=  onMarketPurchaseCancelled;
			StoreEvents.OnRestoreTransactionsStarted -=  onRestoreTransactionsStarted;
			StoreEvents.OnRestoreTransactionsFinished -=  onRestoreTransactionsFinished; 
			StoreEvents.OnSoomlaStoreInitialized -=  onSoomlaStoreInitialized;
		}

        void Start()
        {

        }

		private void InitComplete()
		{
			SplashScreen.UnRegisterSingleton(gameObject);
		}

        /// <summary>
        /// StoreInfoLocal.Init runs before the splash screen unregistration, so local store info is
        /// set up first.
        /// </summary>
        public void onSoomlaStoreInitialized()
        {
            Singleton<StoreInfoLocal>.Instance.Init();
            InitComplete();
        }

        public void onMarketPurchase(PurchasableVirtualItem pvi, string payLoad, System.Collections.Generic.Dictionary<string, string> extra)
		{
		}

        /// <summary>
        /// Removes exactly one unit of the refunded item, regardless of how many units the original
        /// purchase granted.
        /// </summary>
        public void onMarketRefund(PurchasableVirtualItem pvi)
        {
            StoreInventory.TakeItem(pvi.ItemId, 1);
        }

        public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
		{
		}

        public void onGoodEquipped(EquippableVG good)
		{
		}

        public void onGoodUnequipped(EquippableVG good)
		{
		}

        public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade)
		{

		}

		public void onBillingSupported()
		{
		}

		public void onBillingNotSupported()
		{
		}

        public void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
		{
		}

        public void onItemPurchaseStarted(PurchasableVirtualItem pvi)
		{
		}

        public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
		{
		}

        public void onUnexpectedErrorInStore(string message)
		{
		}

        public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
		{
			// Zero-change events are skipped: an event with amountAdded 0 leaves StoreInfoLocal
			// untouched, while one with amountAdded 50 and balance 150 passes the currency, 150
			// and 50.
			if (amountAdded!=0)
				Singleton<StoreInfoLocal>.Instance.UpdateCurrencyBalance(virtualCurrency, balance, amountAdded);
		}

		/// <summary>
		/// A non-zero change to any single good triggers a refresh of every good's balance, not
		/// just this one.
		/// </summary>
		public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
		{		
			//only call when item purchased and balance changed
			if (amountAdded!=0)
				Singleton<StoreInfoLocal>.Instance.UpdateAllGoodsBalances();
		}

		public void onRestoreTransactionsStarted()
		{
		}

        public void onRestoreTransactionsFinished(bool success)
		{
		}
	

	}

}
