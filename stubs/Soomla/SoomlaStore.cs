// Stand-in for Soomla Store's SoomlaStore: builds StoreInfo from the game's IStoreAssets; billing answers unpaid unless a test approves; a restore gives back the lifetime products it approved and a test may refund one.
namespace Soomla.Store
{
	public static class SoomlaStore
	{
		// Stand-in only, set by a test's own call: the billing stand-in then approves market purchases.
		public static bool BillingApproves;
		// The lifetime products the billing account owns: a restore gives back those the device lacks.
		internal static readonly System.Collections.Generic.HashSet<string> owned = new System.Collections.Generic.HashSet<string>();

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		public static void RestoreTransactions()
		{
			StoreEvents.OnRestoreTransactionsStarted();
			foreach (string id in owned)
				if (StoreInventory.GetItemBalance(id) == 0) StoreInventory.GiveItem(id, 1);
			StoreEvents.OnRestoreTransactionsFinished(true);
		}

		// Stand-in only, a test's own call: the billing account refunds a product it owns.
		public static void Refund(string itemId)
		{
			if (owned.Remove(itemId)) StoreEvents.OnMarketRefund((PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId));
		}
	}
}
