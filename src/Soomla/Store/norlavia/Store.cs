/*
 * Wraps SOOMLA store setup and purchases in a singleton. Init subscribes to the store-initialized
 * event, starts SoomlaStore with StoreAssets, unregisters from the splash screen and runs the
 * callback straight away, so storeInitialized may still be false when the callback runs. The
 * purchase helpers call StoreInventory and log exceptions instead of rethrowing them.
 */
using UnityEngine;
using Soomla;
using Soomla.Store;

namespace Soomla.Store.norlavia
{
	public class Store : Singleton<Store>,IInitCallBack {

        public bool storeInitialized = false;

        System.Collections.Generic.List<VirtualCurrencyPack> virtualCurrencyPacks;

        private void StoreInitComplete()
        {
            storeInitialized = true;

        }
		
		public void Init(System.Action callBack)
		{
            // Subscribed before Initialize so an initialization event raised during that call is
            // still caught.
            StoreEvents.OnSoomlaStoreInitialized += StoreInitComplete;
			SoomlaStore.Initialize (new StoreAssets());
            
			InitComplete ();
			callBack();
		}
		
		private void InitComplete()
		{
			SplashScreen.UnRegisterSingleton(gameObject);
		}
        
        #region FUNCTION easier to call functions
        public void BuyMarketItemWithID(string id)
        {
            try
            {
                StoreInventory.BuyItem(id);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void BuyVirtualItem(string id)
        {
            // Throws outside the try if the ID is missing from VirtualGoodsDict or its purchase
            // type is not PurchaseWithVirtualItem.
            PurchaseWithVirtualItem pWit = (PurchaseWithVirtualItem)Singleton<StoreInfoLocal>.Instance.VirtualGoodsDict[id].PurchaseType;
            if (!pWit.CanAfford())
            {
                Singleton<UISystem>.Instance.OpenPopUpInfo("Not enough coins!");
                return;
            }

            try
            {
                StoreInventory.BuyItem(id);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void ResetItemBalanceOf(string itemid)
        {
            // Asks to remove int.MaxValue units so that any existing balance is covered by a
            // single take.
            StoreInventory.TakeItem( itemid, int.MaxValue );
        }

        public void RestoreTransactions()
        {
            SoomlaStore.RestoreTransactions();
        }
#endregion 
    
	}

}
