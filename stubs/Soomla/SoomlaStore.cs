// Stand-in for Soomla Store's SoomlaStore: builds StoreInfo from the game's IStoreAssets; billing answers unpaid unless a test approves.
namespace Soomla.Store
{
	public static class SoomlaStore
	{
		// Stand-in only, set by a test's own call: the billing stand-in then approves market purchases.
		public static bool BillingApproves;

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			StoreEvents.OnSoomlaStoreInitialized();
			return true;
		}

		public static void RestoreTransactions()
		{
			StoreEvents.OnRestoreTransactionsStarted();
			StoreEvents.OnRestoreTransactionsFinished(true);
		}
	}
}
