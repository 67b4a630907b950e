/*
 * Everything saved for a player: planet and unit progress, the last completed stage, statistics,
 * achievements, currencies, virtual items, planetary systems and reward notification IDs. Only the
 * first two lists are created here; the other collections start null until assigned.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
	public List<PlanetData> PlanetsDataList = new List<PlanetData>();
	public List<UnitsData> UnitsDataList = new List<UnitsData>();
	public string LastCompletedStageID;
	public Dictionary<string, GameStat> GameStats;
	public Dictionary<string, VELTEREL_Achievement> GameAchievements;
	public List<CurrencyData> currencyDataList;
	public List<VirtualItemsData> virtualItemsData;
	public List<PlanetarySystemsData> PlanetarySystemsDataList;
	public List<string> RewardNotificationIDList;
}
