/*
 * Keeps a local cache of the store catalog and of item balances read from StoreInventory, and
 * raises events when those balances are refreshed. Init must run first: it loads currencies, goods
 * and currency packs from StoreAssets, fills the balance maps, builds name-to-id and id-to-good
 * lookups, raises storeInfoLocalInitComplete and unregisters from SplashScreen. The getters
 * afterwards read only these cached collections.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

namespace Soomla.Store.norlavia
{
	public class StoreInfoLocal : Singleton<StoreInfoLocal>
	{
        public delegate void StoreInfoLocalInitComplete();
        public static event StoreInfoLocalInitComplete storeInfoLocalInitComplete;

        public bool initialized = false;
		
		public delegate void VirtualCurrencyBalanceUpdated (VirtualCurrency vc,int balance,int amountAdded);
		public static event VirtualCurrencyBalanceUpdated virtualCurrencyBalanceUpdated;
		
		public delegate void VirtualGoodsBalanceUpdated ();
		public static event VirtualGoodsBalanceUpdated virtualGoodBalanceUpdated;

		/// <summary>
		/// Balance maps are keyed by ItemId and hold the value last read from StoreInventory, not a
		/// live figure.
		/// </summary>
		public Dictionary<string,int> CurrencyBalances = new Dictionary<string,int>();
		public Dictionary<string,int> GoodsBalances = new Dictionary<string,int>();
		public Dictionary<string,string> CurrencyPacksID = new Dictionary<string,string>();
		public Dictionary<string,string> UpgradesID = new Dictionary<string,string>();
		public Dictionary<string,VirtualGood> VirtualGoodsDict = new Dictionary<string,VirtualGood>();
		
		public List<VirtualCurrency> virtualCurrencies = new List<VirtualCurrency>();
		public List<VirtualGood> virtualGoods = new List<VirtualGood>();
		public List<VirtualCurrencyPack> virtualCurrencyPacks = new List<VirtualCurrencyPack>();

        public void UpdateCurrencyBalance(VirtualCurrency vc, int balance, int amountAdded)
        {
			// The stored balance is read again from StoreInventory rather than taken from the
			// balance argument; the event still forwards the caller's balance and amountAdded
			// unchanged.
			CurrencyBalances[vc.ItemId] = StoreInventory.GetItemBalance(vc.ItemId);
            if (virtualCurrencyBalanceUpdated != null)
            {
                virtualCurrencyBalanceUpdated(vc, balance, amountAdded);
            }
        }

		/// <summary>
		/// Unlike the goods refresh, this raises no event.
		/// </summary>
		public void UpdateAllCurrencyBalances()
		{
			for (int i = 0; i < virtualCurrencies.Count; i++) {
				CurrencyBalances[virtualCurrencies[i].ItemId] = StoreInventory.GetItemBalance(virtualCurrencies[i].ItemId);
			}
		}
        
		public void UpdateAllGoodsBalances()
        {
			for (int i = 0; i < virtualGoods.Count; i++) {
				GoodsBalances[virtualGoods[i].ItemId] = StoreInventory.GetItemBalance(virtualGoods[i].ItemId);
			}
			if (virtualGoodBalanceUpdated!=null)
			{
				virtualGoodBalanceUpdated();
			}
        }

        /// <summary>
        /// Name keys overwrite on repeats, so two items sharing a Name keep the later ItemId;
        /// VirtualGoodsDict uses Add, which throws on a repeated ItemId, so this must run once per
        /// catalog with unique ids.
        /// </summary>
        private void InitItems()
        {
			
			for (int i = 0; i < virtualCurrencyPacks.Count; i++) {
				CurrencyPacksID[virtualCurrencyPacks[i].Name] = virtualCurrencyPacks[i].ItemId;
			}

			for (int i = 0; i < virtualGoods.Count; i++) {
				UpgradesID[virtualGoods[i].Name] = virtualGoods[i].ItemId;
			}
			
			foreach(VirtualGood vg in virtualGoods)
            {
                VirtualGoodsDict.Add(vg.ItemId, vg);
            }

            
        }

       
		public void Init()
		{
            
            //Get lists of items
			StoreAssets sa = new StoreAssets(); 
			virtualCurrencies = sa.GetCurrencies().ToList();
			virtualGoods = sa.GetGoods().ToList();
			virtualCurrencyPacks = sa.GetCurrencyPacks().ToList();

			//Update local dictionaries with balances
            UpdateAllCurrencyBalances();
			UpdateAllGoodsBalances();

            InitItems();
            // Subscribers run before initialized is set, so they still read it as false.
            if (storeInfoLocalInitComplete != null)
            {
                storeInfoLocalInitComplete();
            }
            initialized = true;
            InitComplete();
			
            
            
            
        }

		private void InitComplete()
		{
			SplashScreen.UnRegisterSingleton(gameObject);
		}
		
		/// <summary>
		/// Returns the pack ItemIds in dictionary enumeration order; empty until Init has run.
		/// </summary>
		public List<string> GetCurrencyPackIDS()
		{
			List<string> ids = new List<string>();
			foreach(KeyValuePair<string,string> item in CurrencyPacksID)
			{
				ids.Add(item.Value);
			}
			return ids;
		}
		
		public List<string> GetMarketPurchasableVirtualGoodIDS()
		{
			List<string> ids = new List<string>();
			//cicle the goods
			for (int i = 0; i < virtualGoods.Count; i++) {
				PurchaseWithMarket p = virtualGoods[i].PurchaseType as PurchaseWithMarket;
				LifetimeVG l = virtualGoods[i] as LifetimeVG;
				// Only goods bought with real money that are not lifetime goods qualify; their ID
				// property is collected, not ItemId.
				if (p != null && l == null) ids.Add(virtualGoods[i].ID);
					
			}
			
			return ids;
		}
		
        public bool DoesVirtualCurrncyExist(string vcid)
        {
            // Existence is judged by the balance cache, so this answers false for every id before
            // Init.
            if (CurrencyBalances.ContainsKey(vcid))
            {
                return true;
            }
            return false;
        }

		


	}
}
