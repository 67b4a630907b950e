/*
 * Keeps a fixed set of named game counters in memory, merges them with the saved copy from
 * GameDataManager, and writes them back after each logged change. Init defines every stat, loads
 * saved counts over the defaults, then unregisters from SplashScreen and runs the caller's
 * callback. The Log methods increase a counter, keep a maximum or keep a minimum, and raise
 * gameStatUpdated with the change applied. When a level is about to load, the time spent in the
 * current level is added to total play time, and a save update from GameDataManager triggers a
 * reload.
 */
using UnityEngine ;
using System.Collections.Generic ;

public class GameStatistics : Singleton<GameStatistics>, IInitCallBack
{
	public const string KILLED_ENEMIES = "STAT_KILLED_ENEMIES" ;
	public const string LOST_WEAPONS = "STAT_LOST_WEAPONS" ;
	public const string COINS_COLLECTED = "STAT_COINS_COLLECTED" ;
	public const string CRYSTALS_COLLECTED = "STAT_CRYSTALS_COLLECTED" ;
	public const string POWER_COLLECTED = "STAT_POWER_COLLECTED" ;	
	public const string UPGRADE_DD_USED = "STAT_DD_USED" ;
	public const string UPGRADE_DR_USED = "STAT_DR_USED" ;
	public const string UPGRADE_SHIELD_USED = "STAT_SHIELD_USED" ;
	public const string PLANET_SCAN_COUNT = "STAT_PLANET_SCAN_COUNT" ;
	public const string TOTAL_GATHERED_WITH_SCANS = "STAT_TOTAL_GATHERED_WITH_SCANS" ;
	public const string ONE_SHOT_SCAN_AMOUNT_MAX = "STAT_ONE_SHOT_SCAN_AMOUNT_MAX" ;	
	public const string WIN_COUNT = "STAT_WIN_NUMBER" ;
	public const string LOST_COUNT = "STAT_LOST_NUMBER" ;
	public const string HARD_WIN_COUNT = "STAT_HARD_WIN_COUNT" ;
	public const string INSANE_WIN_COUNT = "STAT_INSANE_WIN_COUNT" ;
	public const string TOTAL_PLAY_TIME = "STAT_TOTAL_PLAY_TIME" ;
	public const string COINS_SPENT = "STAT_COINS_SPENT" ;
	public const string HARD_LOST_COUNT = "STAT_HARD_LOST_COUNT" ;
	public const string INSANE_LOST_COUNT = "STAT_INSANE_LOST_COUNT" ;
	public const string WEAPON_UPGRADE_COUNT = "STAT_WEAPON_UPGRADE_COUNT" ;
	public const string TOTAL_XP = "STAT_TOTAL_XP" ;
	public const string PLANETS_UNLOCKED = "STAT_PLANETS_UNLOCKED" ;
	public const string PLANETS_CAPTURED = "STAT_PLANETS_CAPTURED" ;
	public const string METEOR_STRIKES_CALLED = "STAT_METEOR_STRIKES_CALLED" ;
	public const string WEAPON_BUILD_COUNT = "STAT_WEAPON_BUILD_COUNT" ;
	public const string MODULE_BUILD_COUNT = "STAT_MODULE_BUILD_COUNT" ;
	public const string HIGHEST_XP_LEVEL = "STAT_HIGHEST_XP_LEVEL" ;
	public const string WEAPON_UPGRADE_MAX_COUNT = "STAT_WEAPON_UPGRADE_MAX_COUNT" ;
	public const string CAPTURE_PLANET_NEREUS = "STAT_CAPTURE_PLANET_NEREUS" ;
	public const string BEST_CAPTURE_PLANET_TIME = "STAT_BEST_CAPTURE_PLANET_TIME" ;
	public const string BOUGHT_PREMIUM_PACK = "STAT_BOUGHT_PREMIUM_PACK" ;
	public const string SURVIVAL_PLAY_COUNT = "STAT_SURVIVAL_PLAY_COUNT" ;
	public const string SURVIVAL_HIGH_SCORE_NORMAL = "STAT_SURVIVAL_HIGH_SCORE_NORMAL" ;
	public const string SURVIVAL_HIGH_SCORE_HARD = "STAT_SURVIVAL_HIGH_SCORE_HARD" ;
	public const string SURVIVAL_HIGH_SCORE_EXTREME = "STAT_SURVIVAL_HIGH_SCORE_EXTREME" ;
	
	// define all game stats
	Dictionary<string, GameStat> statsDict = new Dictionary<string, GameStat>() ;
	private GameStat tempStat ;

	/// <summary>
	/// amountAdded is the change actually applied, which is negative when LogMinStat lowers a
	/// value.
	/// </summary>
	public delegate void GameStatisticEvent(string statID, GameStat stat, int amountAdded) ;
	public static event GameStatisticEvent gameStatUpdated ;

	#region Unity_Methods
	/// <summary>
	/// The order matters. Stats must be defined before LoadStats, which copies saved counts only
	/// onto keys already present, and the callback runs last. A second Init would throw, because
	/// CreateNewStat uses Dictionary.Add.
	/// </summary>
	public void Init(System.Action callBack)
	{
		DefineStatistics() ;
		LoadStats() ;
		InitComplete() ;
		callBack() ;
	}
	
	private void InitComplete()
	{
		SplashScreen.UnRegisterSingleton(base.gameObject) ;
	}
	#endregion Unity_Methods
	
	
	#region Event_Handling
	/// <summary>
	/// Subscribes to static events; removing the handlers in OnDisable stops those events from
	/// calling this instance once it is disabled.
	/// </summary>
	void OnEnable()
	{
		GameDataManager.gameSaveUpdated += this.HandlegameSaveUpdated ;
		LevelLoader.beforeLevelLoad += this.HandlebeforeLevelLoad ;
	}

	void OnDisable()
	{
		GameDataManager.gameSaveUpdated -= this.HandlegameSaveUpdated ;
		LevelLoader.beforeLevelLoad -= this.HandlebeforeLevelLoad ;
	}

	private void HandlebeforeLevelLoad(string levelName)
	{
		// Adds the whole seconds spent in the level being left; the cast truncates, so 83.9
		// seconds adds 83.
		IncreaseStat(TOTAL_PLAY_TIME, (int) Time.timeSinceLevelLoad) ;
	}
	
	private void HandlegameSaveUpdated()
	{
		LoadStats() ;
	}
	#endregion Event_Handling
	
	
	#region Functional_Methods
	private void DefineStatistics()
	{
		// create and add to dictionary
		
		CreateNewStat(KILLED_ENEMIES, "Number Of Enemies destroyed", 0) ;
		CreateNewStat(LOST_WEAPONS, "Number Of Weapons lost", 0) ;
		CreateNewStat(COINS_COLLECTED, "Total Coins collected", 0) ;
		CreateNewStat(COINS_SPENT, "Total Coins spent", 0) ;
		// A fourth argument of false stores the stat as not visible, read back through
		// GameStat.IsVisible.
		CreateNewStat(CRYSTALS_COLLECTED, "Total Crystals collected", 0, false) ;
		CreateNewStat(POWER_COLLECTED, "Total Power harnessed", 0, false) ;
		CreateNewStat(UPGRADE_DD_USED, "Double Damage used", 0) ;
		CreateNewStat(UPGRADE_DR_USED, "Double Rate used", 0) ;
		CreateNewStat(UPGRADE_SHIELD_USED, "Shields used", 0) ;
		CreateNewStat(WEAPON_UPGRADE_COUNT, "No. of times weapons upgraded", 0) ;
		CreateNewStat(WEAPON_UPGRADE_MAX_COUNT, "No. of weapons upgraded to Level 5", 0) ;
		CreateNewStat(PLANET_SCAN_COUNT, "Number of times planet scanned", 0) ;
		CreateNewStat(TOTAL_GATHERED_WITH_SCANS, "Total Coins collected by scanning planets", 0) ;
		CreateNewStat(ONE_SHOT_SCAN_AMOUNT_MAX, "Max Coins collected in one scanner", 0) ;
		CreateNewStat(WIN_COUNT, "Times Won", 0) ;
		CreateNewStat(LOST_COUNT, "Times Lost", 0) ;
		CreateNewStat(HARD_WIN_COUNT, "Times Won in Hard Difficulty", 0) ;
		CreateNewStat(HARD_LOST_COUNT, "Times lost in Hard Difficulty", 0) ;
		CreateNewStat(INSANE_WIN_COUNT, "Times Won in Extreme Difficulty", 0) ;
		CreateNewStat(INSANE_LOST_COUNT, "Times lost in Extreme Difficulty", 0) ;
		CreateNewStat(TOTAL_PLAY_TIME, "Total time played", 0) ;
		CreateNewStat(TOTAL_XP, "Total XP", 0) ;
		CreateNewStat(PLANETS_UNLOCKED, "Planets unlock count", 0) ;
		CreateNewStat(PLANETS_CAPTURED, "Planets capture count", 0) ;
		CreateNewStat(METEOR_STRIKES_CALLED, "Meteor strikes called", 0) ;
		CreateNewStat(WEAPON_BUILD_COUNT, "Number of weapons built", 0, false) ;
		CreateNewStat(MODULE_BUILD_COUNT, "Number of modules built", 0, false) ;
		CreateNewStat(HIGHEST_XP_LEVEL, "Highest XP Level", 0, false) ;
		CreateNewStat(CAPTURE_PLANET_NEREUS, "Captured Planet Nereus", 0, false) ;
		// Unlike the others it starts at 99; since LogMinStat only ever lowers a value, a start of
		// 0 would stop any positive time from being recorded.
		CreateNewStat(BEST_CAPTURE_PLANET_TIME, "Best Time in Capture Planet Mini Game", 99, false) ;
		CreateNewStat(BOUGHT_PREMIUM_PACK, "Bought Premium Pack", 0, false) ;
		CreateNewStat(SURVIVAL_PLAY_COUNT, "Survival Mode Games Count", 0) ;
		CreateNewStat(SURVIVAL_HIGH_SCORE_NORMAL, "Survival Mode High Score in Normal", 0) ;
		CreateNewStat(SURVIVAL_HIGH_SCORE_HARD, "Survival Mode High Score in Hard", 0) ;
		CreateNewStat(SURVIVAL_HIGH_SCORE_EXTREME, "Survival Mode High Score in Extreme", 0) ;
	}
	
	private void CreateNewStat(string ID, string Descr, int count, bool visible = true, string IconID = "")
	{
		GameStat stat = new GameStat(ID, Descr, count, IconID, visible) ;
		statsDict.Add(ID, stat) ;
	}
	
	/// <summary>
	/// Saved counts overwrite the defaults for matching IDs, and saved IDs not defined here are
	/// dropped. A null result keeps the defaults. The merged set is then saved back, so newly
	/// defined stats enter the save with their starting values.
	/// </summary>
	private void LoadStats()
	{
		Dictionary<string, GameStat> loadedStats = GameDataManager.Instance.GetGameStats() ;
		if (loadedStats != null)
		{
			foreach (string key in loadedStats.Keys)
			{
				if (statsDict.ContainsKey(key))
				{
						statsDict[key].SetCount(loadedStats[key].Count) ;
				}
			}
		}
		SaveStats() ;
	}
	
	private void SaveStats()
	{
		GameDataManager.Instance.SaveStats(statsDict) ;
	}
	
	/// <summary>
	/// Listeners are notified after the count changes, so they read the new value; the save still
	/// runs when the ID is unknown.
	/// </summary>
	private void IncreaseStat(string ID, int amount)
	{
		if (statsDict.ContainsKey(ID))
		{
			statsDict[ID].IncreaseStatValue(amount) ;
			if (gameStatUpdated != null)
			{
				gameStatUpdated(ID, statsDict[ID], amount)  ;
			}
		}
		SaveStats() ;
	}

	public void LogIncreasingStat(string statID, int amountIncrease)
	{
		this.IncreaseStat(statID, amountIncrease) ;
	}
	
	/// <summary>
	/// Keeps the larger value. With a count of 40, an amount of 55 sets 55 and reports 15 added,
	/// while 30 leaves 40 and raises nothing.
	/// </summary>
	public void LogMaxStat(string statID, int amount)
	{
		if (statsDict.ContainsKey(statID) && amount > statsDict[statID].Count)
		{
			int amountAdded = amount - statsDict[statID].Count ;
			statsDict[statID].SetCount(amount) ;
			if (gameStatUpdated != null)
			{
				gameStatUpdated(statID, statsDict[statID], amountAdded)  ;
			}
		}
		SaveStats() ;
	}
	
	/// <summary>
	/// Keeps the smaller value. With a count of 99, an amount of 45 sets 45 and reports -54; equal
	/// or larger amounts change nothing.
	/// </summary>
	public void LogMinStat(string statID, int amount)
	{
		if (statsDict.ContainsKey(statID) && amount < statsDict[statID].Count)
		{
			int amountAdded = amount - statsDict[statID].Count ;
			statsDict[statID].SetCount(amount) ;
			if (gameStatUpdated != null)
			{
				gameStatUpdated(statID, statsDict[statID], amountAdded)  ;
			}
		}
		SaveStats() ;
	}
	
	/// <summary>
	/// Every win adds to WIN_COUNT. Hard and Extreme wins also add to their own counter, and any
	/// other level adds only to the total. Each call saves separately, so a Hard win saves twice.
	/// </summary>
	public void LogLevelWonStat(DifficultyLevel.name diffLevel)
	{
		this.LogIncreasingStat(GameStatistics.WIN_COUNT, 1) ;
		switch(diffLevel)
		{
		case DifficultyLevel.name.Hard :
			this.LogIncreasingStat(GameStatistics.HARD_WIN_COUNT, 1) ;
			break ;
		case DifficultyLevel.name.Extreme :
			this.LogIncreasingStat(GameStatistics.INSANE_WIN_COUNT, 1) ;
			break ;
		}
	}
	
	/// <summary>
	/// Mirrors LogLevelWonStat for losses with the same difficulty mapping, with Extreme going to
	/// INSANE_LOST_COUNT.
	/// </summary>
	public void LogLevelLostStat(DifficultyLevel.name diffLevel)
	{
		this.LogIncreasingStat(GameStatistics.LOST_COUNT, 1) ;
		switch(diffLevel)
		{
		case DifficultyLevel.name.Hard :
			this.LogIncreasingStat(GameStatistics.HARD_LOST_COUNT, 1) ;
			break ;
		case DifficultyLevel.name.Extreme :
			this.LogIncreasingStat(GameStatistics.INSANE_LOST_COUNT, 1) ;
			break ;
		}
	}
	
	/// <summary>
	/// Changes only the in-memory count. It neither raises gameStatUpdated nor saves, so the zero
	/// is written only when a later call saves.
	/// </summary>
	public void ResetStatValue(string statID)
	{
		if (statsDict.ContainsKey(statID))
		{
			statsDict[statID].SetCount(0) ;
		}
	}
	
	/// <summary>
	/// An unknown ID returns 0, the same as a defined stat whose count is zero.
	/// </summary>
	public int GetStatValue(string statID)
	{		
		if (statsDict.ContainsKey(statID))
		{
			return statsDict[statID].Count ;
		}
		return 0 ;
	}

	/// <summary>
	/// Returns the stored object itself, since GameStat is a class, so SetCount on it changes the
	/// dictionary entry without saving; an unknown ID gives null.
	/// </summary>
	public GameStat GetGameStat(string statID)
	{
		if (statsDict.ContainsKey (statID))
		{
			return statsDict[statID];
		}
		return null;
	}
	#endregion Functional_Methods
	
}

/// <summary>
/// Count is read-only from outside and changes only through IncreaseStatValue, DecreaseStatValue
/// and SetCount; ID, description, icon and visibility are fixed at construction.
/// </summary>
[System.Serializable]
public class GameStat
{
	string statID ;
	string statDescr ;
	int statCount ;
	string statIconID ;
	bool isVisible ;
	
	public GameStat (string id, string descr, int count, string iconID, bool visible = true)
	{
		this.statID = id ;
		this.statDescr = descr ;
		this.statCount = count ;
		this.statIconID = iconID ;
		this.isVisible = visible ;
	}
	
	#region Properties
	public string ID
	{
		get
		{
			return this.statID ;
		}
	}
	
	public string Description
	{
		get
		{
			return this.statDescr ;
		}
	}
	
	public int Count
	{
		get
		{
			return this.statCount ;
		}
	}
	
	public string IconID
	{
		get
		{
			return this.statIconID ;
		}
	}
	
	public bool IsVisible
	{
		get
		{
			return this.isVisible ;
		}
	}
	#endregion Properties
	
	/// <summary>
	/// No bound is applied, so a negative amount can push the count below zero.
	/// </summary>
	public void IncreaseStatValue(int amount)
	{
		this.statCount += amount ;
	}
	
	/// <summary>
	/// Clamped at zero: a count of 3 decreased by 5 ends at 0.
	/// </summary>
	public void DecreaseStatValue(int amount)
	{
		this.statCount -= amount ;
		if (this.statCount < 0) this.statCount = 0;
	}
	
	public void SetCount(int c)
	{
		this.statCount = c ;
	}
}
