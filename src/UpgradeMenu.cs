/*
 * Runs the popup for one placed unit, offering its power-ups, repair and sale. Initialize shows
 * only the power-up buttons the unit supports and enables those that are off cooldown. The menu
 * returns itself to GeneralPool after any action, and also when DefenseUnit reports that unit's
 * death. Selling is handed to the listeners of the static sellUnit event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Soomla.Store.norlavia;

public class UpgradeMenu : MonoBehaviour
{
	public static event System.Action<GameObject> sellUnit;

	public Button DoubleDamageButton;
	public Button DoubleRateButton;
	public Button ShieldButton;

	GameObject unit;
	UpgradableUnit upgradableUnit;
	ObjectData objData;

	void OnEnable()
	{
		DefenseUnit.informDeath += HandleinformDeath;
	}

	void OnDisable()
	{
		DefenseUnit.informDeath -= HandleinformDeath;
	}

	void HandleinformDeath(GameObject DUnit)
	{
		if (DUnit == unit)
		{
			Close();
		}
	}

	public void Initialize(GameObject placedUnit)
	{
		unit = placedUnit;
		upgradableUnit = unit.GetComponent<UpgradableUnit>();
		objData = unit.GetComponent<ObjectData>();

		List<string> upgrades = Singleton<UnitDetails>.Instance.GetAllUpgradesFor(unit.name);
		SetUpgradeButton(DoubleDamageButton, StoreAssets.DOUBLE_DAMAGE_ID, upgrades);
		SetUpgradeButton(DoubleRateButton, StoreAssets.DOUBLE_RATE_ID, upgrades);
		SetUpgradeButton(ShieldButton, StoreAssets.SHIELD_ID, upgrades);
	}

	void SetUpgradeButton(Button button, string upgID, List<string> upgrades)
	{
		// Buttons for upgrades the unit lacks are hidden; the rest can be clicked only when their
		// cooldown is at or below zero.
		bool available = upgrades.Contains(upgID);
		button.gameObject.SetActive(available);
		if (available)
		{
			button.interactable = upgradableUnit.GetCurrentCoolDownOfUpgrade(upgID) <= 0;
		}
	}

	public void UseDoubleDamage()
	{
		UseUpgrade(StoreAssets.DOUBLE_DAMAGE_ID);
	}

	public void UseDoubleRate()
	{
		UseUpgrade(StoreAssets.DOUBLE_RATE_ID);
	}

	public void UseShield()
	{
		UseUpgrade(StoreAssets.SHIELD_ID);
	}

	void UseUpgrade(string upgID)
	{
		if (upgradableUnit.GetCurrentCoolDownOfUpgrade(upgID) > 0)
			return;

		// The menu closes before the balance check, so running out of a power-up leaves the menu
		// closed and opens the store on the PowerUps tab.
		Close();
		if (Singleton<StoreInfoLocal>.Instance.GoodsBalances[upgID] <= 0)
		{
			Singleton<GameManager>.Instance.OpenStoreInMainLevel(StoreUI.StoreTabs.PowerUps);
			return;
		}
		upgradableUnit.Upgrade(upgID, Singleton<UnitDetails>.Instance.GetDurationOfUpgrade(unit.name, upgID), objData);
	}

	public void Repair()
	{
		DefenseUnit du = objData.GetMonoOfType<DefenseUnit>() as DefenseUnit;
		du.RepairUnit();
		Close();
	}

	public void Sell()
	{
		// The menu closes before sellUnit fires; the unit it passes is still held in the field.
		Close();
		if (sellUnit != null)
		{
			sellUnit(unit);
		}
	}

	public void Close()
	{
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}
}
