/*
 * Drives the store and reward screens end to end against a booted game. Each test boots, opens
 * store tabs or menus through the scene's GeneralHelperMethods, triggers purchases or videos, and
 * checks inventory balances and on-screen labels. SoomlaStore.BillingApproves and
 * Application.internetReachability are shared static switches, so any test that flips one restores
 * it in a finally block. Every test ends by asserting that Game.Errors is empty.
 */
using System.Linq;
using Soomla.Store;
using Soomla.Store.norlavia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Looked up on every access rather than cached, so it resolves to the helper in whatever scene
	/// Game.Boot or a level load has just created.
	/// </summary>
	static GeneralHelperMethods Menu { get { return Object.FindObjectOfType<GeneralHelperMethods>(); } }
	static int Balance(string id) { return StoreInventory.GetItemBalance(id); }

	/// <summary>
	/// The enum name doubles as the child path, so PowerUps gives "PowerUps/Content". The wait
	/// asserts that exactly items entries exist within 5, so callers can index or search the
	/// children.
	/// </summary>
	static Transform OpenTab(StoreUI.StoreTabs tab, int items)
	{
		Menu.OpenInAppStoreWithTab((int)tab);
		Transform content = Object.FindObjectOfType<StoreUI>().transform.Find(tab + "/Content");
		Assert.True(Game.RunUntil(() => content.childCount == items, 5));
		return content;
	}

	[Fact]
	public void OpensAndClosesTheStore()
	{
		Game.Boot();
		Menu.OpenInAppStoreWithTab((int)StoreUI.StoreTabs.CoinPacks);
		StoreUI store = Object.FindObjectOfType<StoreUI>();
		// Opening with a tab activates only that tab's content, and a plain open switches back to
		// the general Store content.
		Assert.True(store.transform.Find("CoinPacks/Content").gameObject.activeSelf);
		Menu.OpenInAppStore();
		Assert.True(store.transform.Find("Store/Content").gameObject.activeSelf);
		Assert.False(store.transform.Find("CoinPacks/Content").gameObject.activeSelf);
		store.CloseStore();
		Assert.False(store.gameObject.activeSelf);

		// Opened from the main level, the store pauses the game (timeScale 0) and hides the
		// Weapons tab; closing it restores timeScale 1.
		Menu.OpenInAppStoreInMainLevel();
		Game.Run(0.1f);
		Assert.Equal(0, Time.timeScale);
		Assert.False(store.transform.Find("Weapons").gameObject.activeSelf);
		store.CloseStore();
		Assert.Equal(1, Time.timeScale);
		Menu.OpenInAppStore();
		Assert.True(store.transform.Find("Weapons").gameObject.activeSelf);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void BuysGoodsWithCoins()
	{
		Game.Boot();
		Transform content = OpenTab(StoreUI.StoreTabs.PowerUps, 4);
		string description = Singleton<StoreInfoLocal>.Instance.VirtualGoodsDict[StoreAssets.DOUBLE_DAMAGE_ID].Description;
		// The row is matched by the Double Damage description from StoreInfoLocal, and Single
		// fails unless exactly one of the tab's four rows has it.
		StoreBuyHelper item = content.GetComponentsInChildren<StoreBuyHelper>().Single(h => h.DescriptionText.text == description);
		Assert.Equal("50", item.PriceText.text);
		// Both buys with no coins fail and leave the balance unchanged.
		item.Buy();
		item.Buy();
		Assert.Equal("Not enough coins!", Object.FindObjectOfType<PopUpHelper>().InfoText.text);
		Assert.Equal(0, Balance(StoreAssets.DOUBLE_DAMAGE_ID));

		// 60 coins minus the price of 50 leaves 10.
		Singleton<ResourceManager>.Instance.AddResource(ResourceManager.ResourceType.Coin, 60);
		item.Buy();
		Assert.Equal(10, Balance(StoreAssets.COINS_ITEM_ID));
		Assert.Equal(1, Singleton<StoreInfoLocal>.Instance.GoodsBalances[StoreAssets.DOUBLE_DAMAGE_ID]);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void RealMoneyProductsAreGivenOnlyWhenPaid()
	{
		Game.Boot();
		StoreBuyHelper pack = OpenTab(StoreUI.StoreTabs.CoinPacks, 2).GetChild(0).GetComponent<StoreBuyHelper>();
		Assert.Equal("$0.99", pack.PriceText.text);
		// Without billing approval, the buy credits nothing.
		pack.Buy();
		Assert.Equal(0, Balance(StoreAssets.COINS_ITEM_ID));

		OpenTab(StoreUI.StoreTabs.Scanners, 3);
		OpenTab(StoreUI.StoreTabs.GoPremium, 3);
		StoreBuyHelper premium = GameObject.Find("BuyGoPremium").GetComponent<StoreBuyHelper>();
		premium.Buy();
		Assert.Equal(0, Balance(StoreAssets.GO_PREMIUM_ID));
		// The switch is static, so it is reset in finally to keep later tests from buying freely.
		SoomlaStore.BillingApproves = true;
		try
		{
			pack.Buy();
			premium.Buy();
		}
		finally { SoomlaStore.BillingApproves = false; }
		Assert.Equal(1000, Balance(StoreAssets.COINS_ITEM_ID));
		Assert.Equal(1, Balance(StoreAssets.GO_PREMIUM_ID));
		// Premium turns the interstitial ads off: the cached one stays unshown.
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
		Singleton<VELTEREL_AdManager>.Instance.ShowInterstitialAd();
		Assert.True(ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default));
		Assert.Empty(Game.Errors);
	}

	// Job 22, then a refund (jobs 21-22): Double Coins is taken back, a restore leaves it out and the replay's win has no bonus.
	[Fact]
	public void RestoresPurchasesOnANewInstallButNotARefundedOne()
	{
		Game.Boot();
		SoomlaStore.BillingApproves = true;
		try { Singleton<Store>.Instance.BuyMarketItemWithID(StoreAssets.DOUBLE_COINS_ID); }
		finally { SoomlaStore.BillingApproves = false; }
		// After the reboot, the bought item reads 0 until purchases are restored.
		Game.Boot();
		Assert.Equal(0, Balance(StoreAssets.DOUBLE_COINS_ID));
		Menu.RestoreInAppPurchases();
		Assert.Equal(1, Balance(StoreAssets.DOUBLE_COINS_ID));
		LevelEndTests.PlayHestia();
		LevelWonMenu won = null;
		LevelEndTests.StrikeUntil(() => (won = Object.FindObjectOfType<LevelWonMenu>()) != null);
		Assert.Equal("coins_gold 150", LevelEndTests.Cards(won)[0]);
		Assert.Equal("Double Coins +75", won.BonusText.text);
		// After a refund, a restore sets the balance back to 0 and the replayed win shows an empty
		// bonus line.
		SoomlaStore.Refund(StoreAssets.DOUBLE_COINS_ID);
		Menu.RestoreInAppPurchases();
		Assert.Equal(0, Balance(StoreAssets.DOUBLE_COINS_ID));
		won.GetComponent<GeneralHelperMethods>().LoadNextAvailable();
		Assert.True(Game.RunUntil(() => Game.Scene == "Scene_Planetary_System"));
		LevelEndTests.PlayHestia();
		LevelEndTests.StrikeUntil(() => (won = Object.FindObjectOfType<LevelWonMenu>()) != null);
		Assert.Equal(new[] { "coins_gold 37", "xp_currency 2" }, LevelEndTests.Cards(won));
		Assert.Equal("", won.BonusText.text);
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void WatchesARewardedVideoForCoins()
	{
		Game.Boot();
		Menu.GetFreeCoins(50);
		UIRewardedVideo menu = Object.FindObjectOfType<UIRewardedVideo>();
		Assert.EndsWith("earn extra 50 coins?", menu.InfoText.text);
		// The second call gives no extra reward: the balance rises by 50 only once.
		menu.ShowRewardedVideo();
		menu.ShowRewardedVideo();
		Game.Run(0.5f);
		Assert.Equal(50, Balance(StoreAssets.COINS_ITEM_ID));
		Assert.True(menu.OKButton.activeSelf);
		Assert.False(menu.ConfirmButton.activeSelf);
		Assert.Equal("50", Object.FindObjectOfType<RewardCard>().AmountText.text);
		Assert.Equal("+ 50", Object.FindObjectOfType<UIInfoNotification>().infoText.text);
		menu.CloseMenu();
		Assert.Null(Object.FindObjectOfType<RewardCard>());
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void NoVideoToWatchGivesNothing()
	{
		Game.Boot();
		// Reachability is static and restored in finally; with no network, the video request ends
		// in the popup and no coins.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			Menu.GetFreeCoins(50);
			Object.FindObjectOfType<UIRewardedVideo>().ShowRewardedVideo();
			Game.Run(0.5f);
		}
		finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
		Assert.Equal("No video to watch right now, try again later!", Object.FindObjectOfType<PopUpHelper>().InfoText.text);
		Assert.Equal(0, Balance(StoreAssets.COINS_ITEM_ID));
		Assert.Empty(Game.Errors);
	}

	[Fact]
	public void CurrencyLabelsFollowTheBalances()
	{
		Game.Boot();
		Text coins = GameObject.Find("Coins").GetComponent<Text>();
		Assert.Equal("0", coins.text);
		// With timeScale at 0 the label still updates to the new balance.
		Time.timeScale = 0;
		try
		{
			Singleton<ResourceManager>.Instance.AddResource(ResourceManager.ResourceType.Coin, 100);
			Game.Run(1);
		}
		finally { Time.timeScale = 1; }
		Assert.Equal("100", coins.text);
		Assert.Equal("0", GameObject.Find("XP").GetComponent<Text>().text);
		// Booting with freshSave false keeps the saved balance.
		Game.Boot(freshSave: false);
		Assert.Equal("100", GameObject.Find("Coins").GetComponent<Text>().text);
		Assert.Empty(Game.Errors);
	}
}
