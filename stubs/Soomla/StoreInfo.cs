// Stand-in for Soomla Store's StoreInfo: the catalogue from the IStoreAssets given to SoomlaStore.Initialize; only the members Norlavia calls.
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
	public static class StoreInfo
	{
		static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		internal static void SetStoreAssets(IStoreAssets storeAssets)
		{
			items.Clear();
			IEnumerable<VirtualItem> all = storeAssets.GetCurrencies().Cast<VirtualItem>().Concat(storeAssets.GetGoods()).Concat(storeAssets.GetCurrencyPacks());
			foreach (VirtualItem item in all)
			{
				items[item.ItemId] = item;
				// What the market reports for the product, as Soomla's market refresh would fill it in.
				PurchasableVirtualItem pvi = item as PurchasableVirtualItem;
				PurchaseWithMarket market = pvi == null ? null : pvi.PurchaseType as PurchaseWithMarket;
				if (market != null) market.MarketItem.MarketDescription = item.Description;
			}
		}

		internal static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			items.TryGetValue(itemId, out item);
			return item;
		}

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			foreach (VirtualItem item in items.Values)
			{
				PurchasableVirtualItem pvi = item as PurchasableVirtualItem;
				PurchaseWithMarket market = pvi == null ? null : pvi.PurchaseType as PurchaseWithMarket;
				if (market != null && (market.MarketItem.ProductId == productId || pvi.ItemId == productId))
					return pvi;
			}
			return null;
		}
	}
}
