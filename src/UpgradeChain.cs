/*
 * Maps each weapon upgrade tier to the XP level that unlocks it.
 */
using System.Collections.Generic;

// The tiers are Constants.UnitUpgradeLevel, reached here as UpgradeChain.UnitUpgradeLevel.
public class UpgradeChain : Constants
{
	public static string notTag = "Unlocked Weapon Upgrade Level ";

	public static Dictionary<UnitUpgradeLevel, int> upgradeUnlocksAtXPLevelDict = new Dictionary<UnitUpgradeLevel, int>()
	{
		{ UnitUpgradeLevel.one, 1 },
		{ UnitUpgradeLevel.two, 3 },
		{ UnitUpgradeLevel.three, 6 },
		{ UnitUpgradeLevel.four, 9 },
		{ UnitUpgradeLevel.five, 12 },
	};

	public static int GetUnlockLevelForUpgradeLevel(UnitUpgradeLevel level)
	{
		// Tier three, for example, returns 6; a tier missing from the dictionary throws
		// KeyNotFoundException.
		return upgradeUnlocksAtXPLevelDict[level];
	}
}
