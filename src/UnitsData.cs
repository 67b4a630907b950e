/// <summary>
/// Serializable record of a unit's name and its current upgrade tier.
/// </summary>
[System.Serializable]
public class UnitsData
{
	public string name;
	public UpgradeChain.UnitUpgradeLevel currentUpgLevel;
}
