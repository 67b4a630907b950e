/*
 * Shows one tier of a unit's upgrade chain in the menu. It learns the unit from
 * UnitSelectMenuItem.loadUnitDetails. It then works out whether the tier is owned, locked or
 * buyable from the saved upgrade level and the player's XP level. A successful BuyUpgrade spends
 * skill points, saves the tier and logs statistics. It also raises a static event so that every
 * enabled item for the same unit refreshes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeChainItem : MonoBehaviour
{
	public static event System.Action<UpgradeChain.UnitUpgradeLevel, int, string> refreshUpgradeChain;

	public UpgradeChain.UnitUpgradeLevel level;
	public int skillPointCost = 1;
	public Button BuyButton;
	public GameObject OwnedIndicator;
	public GameObject LockIndicator;

	string unitName;

	void OnEnable()
	{
		UnitSelectMenuItem.loadUnitDetails += HandleloadUnitDetails;
		refreshUpgradeChain += HandlerefreshUpgradeChain;
	}

	void OnDisable()
	{
		UnitSelectMenuItem.loadUnitDetails -= HandleloadUnitDetails;
		refreshUpgradeChain -= HandlerefreshUpgradeChain;
	}

	void HandleloadUnitDetails(GameObject unit)
	{
		unitName = unit.name;
		Refresh();
	}

	void HandlerefreshUpgradeChain(UpgradeChain.UnitUpgradeLevel upgradedLevel, int rank, string upgradedUnit)
	{
		if (upgradedUnit == unitName)
		{
			Refresh();
		}
	}

	void Refresh()
	{
		UpgradeChain.UnitUpgradeLevel currentLevel = Singleton<GameDataManager>.Instance.GetUnitUpgradeLevel(unitName);
		// Tiers compare by enum value. With a current tier of two, tiers one and two show as
		// owned, and only tier three can be bought, once the player reaches XP level 6.
		bool owned = level <= currentLevel;
		bool locked = Singleton<ProgressionManager>.Instance.CurrLevel < UpgradeChain.GetUnlockLevelForUpgradeLevel(level);

		OwnedIndicator.SetActive(owned);
		LockIndicator.SetActive(!owned && locked);
		BuyButton.interactable = !owned && !locked && level == currentLevel + 1;
	}

	public void BuyUpgrade()
	{
		UpgradeChain.UnitUpgradeLevel currentLevel = Singleton<GameDataManager>.Instance.GetUnitUpgradeLevel(unitName);
		// Only the tier right after the current one can be bought, which matches the button's
		// interactable rule.
		if (level != currentLevel + 1)
			return;

		int unlockLevel = UpgradeChain.GetUnlockLevelForUpgradeLevel(level);
		if (Singleton<ProgressionManager>.Instance.CurrLevel < unlockLevel)
		{
			Singleton<UISystem>.Instance.OpenPopUpInfo("Unlocks at XP Level " + unlockLevel);
			return;
		}
		if (Singleton<ProgressionManager>.Instance.GetSkillPointBalance() < skillPointCost)
		{
			Singleton<UISystem>.Instance.OpenPopUpInfo("Not enough Skill Points!");
			return;
		}

		Singleton<ProgressionManager>.Instance.ConsumeSkillPoint(skillPointCost);
		Singleton<GameDataManager>.Instance.SetUnitUpgradeLevel(unitName, level);
		Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.WEAPON_UPGRADE_COUNT, 1);
		// Reaching tier five also counts toward the max-upgrade statistic.
		if (level == UpgradeChain.UnitUpgradeLevel.five)
		{
			Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.WEAPON_UPGRADE_MAX_COUNT, 1);
		}

		if (refreshUpgradeChain != null)
		{
			refreshUpgradeChain(level, (int)level + 1, unitName);
		}
	}
}
