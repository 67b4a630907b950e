public static class XPLevelHelper
{
	private const int ProgressionConstant = 25;

	// Level 1 starts at 0 XP; reaching level L from L-1 takes 25*L^2 XP (ProgressionManager.GetXPForLevel)
	public static int GetLevelForXP(int xp)
	{
		int level = 1;
		int cumulative = 0;
		while (cumulative + (level + 1) * (level + 1) * ProgressionConstant <= xp)
		{
			level++;
			cumulative += level * level * ProgressionConstant;
		}
		return level;
	}

	public static int GetCumulativeXPForLevel(int level)
	{
		int cumulative = 0;
		for (int i = 2; i <= level; i++)
		{
			cumulative += i * i * ProgressionConstant;
		}
		return cumulative;
	}
}
