/*
 * Holds the player's in-level crystals and power and wraps the store inventory for coins and
 * virtual goods. Loading a stage or survival mode resets crystals and power to starting amounts,
 * and each change raises updateResources with the type. AddResource routes gains: coins go to the
 * store inventory, and crystals and power go to the local counters, each also logged as a
 * statistic. Market purchases and newly received small, medium or large scanners are passed on as
 * events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;
using Soomla.Store.norlavia;

public class ResourceManager : Singleton<ResourceManager>, IInitCallBack
{
	public enum ResourceType
	{
		Coin,
		Crystal,
		Power,
		BloodDrop
	}

	public static event Action<ResourceType> updateResources;
	public static event Action marketItemPurchased;
	public static event Action scannerRecieved;

	/// <summary>
	/// Starting amounts for survival mode; each stage supplies its own.
	/// </summary>
	private int sm_startingCrystals = 200;
	private int sm_startingPower = 200;

	private int crystals;
	private int power;

	/// <summary>
	/// CP and PP only read the counters; changes go through the methods below so that listeners are
	/// told.
	/// </summary>
	public int CP { get { return crystals; } }
	public int PP { get { return power; } }
	/// <summary>
	/// Not cached: each read asks the store inventory.
	/// </summary>
	public int Coins { get { return StoreInventory.GetItemBalance(StoreAssets.COINS_ITEM_ID); } }

	public void Init(Action callBack)
	{
		// Calls SplashScreen.UnRegisterSingleton for this object, then invokes the callback right
		// away.
		SplashScreen.UnRegisterSingleton(gameObject);
		callBack();
	}

	void OnEnable()
	{
		GameManager.loadStageParameters += HandleloadStageParameters;
		GameManager.loadSurvivalModeParams += HandleloadSurvivalModeParams;
		StoreEvents.OnMarketPurchase += HandleOnMarketPurchase;
		StoreEvents.OnGoodBalanceChanged += HandleOnGoodBalanceChanged;
	}

	void OnDisable()
	{
		GameManager.loadStageParameters -= HandleloadStageParameters;
		GameManager.loadSurvivalModeParams -= HandleloadSurvivalModeParams;
		StoreEvents.OnMarketPurchase -= HandleOnMarketPurchase;
		StoreEvents.OnGoodBalanceChanged -= HandleOnGoodBalanceChanged;
	}

	void HandleloadStageParameters(NORLAVIA_PlanetStageProperties stageProps)
	{
		SetLevelResources(stageProps.startingCrystals, stageProps.startingPower);
	}

	void HandleloadSurvivalModeParams()
	{
		SetLevelResources(sm_startingCrystals, sm_startingPower);
	}

	void HandleOnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		if (marketItemPurchased != null)
		{
			marketItemPurchased();
		}
	}

	void HandleOnGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
	{
		// Only additions count, so removing scanners or a zero change raises nothing.
		if (amountAdded > 0 && (good.ItemId == StoreAssets.SCANNER_SMALL_ID || good.ItemId == StoreAssets.SCANNER_MEDIUM_ID || good.ItemId == StoreAssets.SCANNER_LARGE_ID))
		{
			if (scannerRecieved != null)
			{
				scannerRecieved();
			}
		}
	}

	void SetLevelResources(int startCrystals, int startPower)
	{
		crystals = startCrystals;
		power = startPower;
		// Both events fire even when the values are unchanged, so displays refresh on every level
		// load.
		ResourcesUpdated(ResourceType.Crystal);
		ResourcesUpdated(ResourceType.Power);
	}

	void ResourcesUpdated(ResourceType type)
	{
		if (updateResources != null)
		{
			updateResources(type);
		}
	}

	public void IncreaseCrystals(int amount)
	{
		crystals += amount;
		ResourcesUpdated(ResourceType.Crystal);
	}

	public void DecreaseCrystals(int amount)
	{
		crystals -= amount;
		// Spending more than is held floors at zero: 30 crystals less 50 leaves 0, not -20.
		if (crystals < 0)
			crystals = 0;
		ResourcesUpdated(ResourceType.Crystal);
	}

	void IncreasePower(int amount)
	{
		power += amount;
		ResourcesUpdated(ResourceType.Power);
	}

	public void DecreasePower(int amount)
	{
		power -= amount;
		if (power < 0)
			power = 0;
		ResourcesUpdated(ResourceType.Power);
	}

	public void AddResource(ResourceType type, int amount)
	{
		// BloodDrop has no case, so adding it changes and logs nothing.
		switch (type)
		{
			case ResourceType.Coin:
				StoreInventory.GiveItem(StoreAssets.COINS_ITEM_ID, amount);
				Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.COINS_COLLECTED, amount);
				break;
			case ResourceType.Crystal:
				IncreaseCrystals(amount);
				Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.CRYSTALS_COLLECTED, amount);
				break;
			case ResourceType.Power:
				// IncreasePower is private, so outside callers add power only through this method,
				// which also logs it.
				IncreasePower(amount);
				Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.POWER_COLLECTED, amount);
				break;
		}
	}

	public void TakeCoins(int amount)
	{
		StoreInventory.TakeItem(StoreAssets.COINS_ITEM_ID, amount);
		Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.COINS_SPENT, amount);
	}

	public int GetVirtualGoodBalance(string itemId)
	{
		return StoreInventory.GetItemBalance(itemId);
	}

	public int GetSoomlaStoreItemBalance(string itemId)
	{
		return StoreInventory.GetItemBalance(itemId);
	}

	public void GiveVirtualItem(string itemId)
	{
		StoreInventory.GiveItem(itemId, 1);
	}

	public void TakeVirtualGood(string itemId, int amount)
	{
		StoreInventory.TakeItem(itemId, amount);
	}
}
