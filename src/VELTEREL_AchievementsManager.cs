/*
 * Maps game statistics to platform achievements and keeps a local record of which ones are
 * unlocked. Init builds the definitions in code, then overlays the unlocked flags from saved data
 * and writes the merged set back. After that, each stat update looks up the achievements tied to
 * that stat, asks GooglePlayManager to unlock or increment any whose threshold is met, and saves.
 * The local IsAchieved flag changes only when GooglePlayManager reports a result, when saved data
 * is reloaded, or on a local reset. Both dictionaries hold the same achievement objects, so a
 * status change is seen through either one.
 */
using UnityEngine;
using System.Collections.Generic;

public class VELTEREL_AchievementsManager : Singleton<VELTEREL_AchievementsManager>, IInitCallBack
{
	/// <summary>
	/// Keyed by stat ID so a stat update only checks the achievements that depend on that stat; one
	/// stat can have several tiers.
	/// </summary>
	Dictionary<string , List<VELTEREL_Achievement>> achievementsDictionary;
	/// <summary>
	/// Keyed by achievement ID; used to apply platform results and saved status, and it is the
	/// collection written to the save.
	/// </summary>
	Dictionary<string, VELTEREL_Achievement> achievementDetailsDict;
	
	public VELTEREL_AchievementsManager()
	{
		achievementsDictionary = new Dictionary<string, List<VELTEREL_Achievement>>();
		achievementDetailsDict = new Dictionary<string, VELTEREL_Achievement>();
	}
	
	#region IInitCallBack implementation
	
	/// <summary>
	/// DefineAchievements must run before loading, because loading only copies status onto IDs
	/// already defined here; the callback is invoked only after the splash screen is told this
	/// singleton is done.
	/// </summary>
	public void Init( System.Action callBack)
	{
		DefineAchievements();
		LoadAchievementDetailsFromSaveData();
		
		InitComplete();
		callBack();
	}
	
	
	void InitComplete()
	{
		SplashScreen.UnRegisterSingleton(gameObject);
	}
	#endregion
	
	/// <summary>
	/// The events are static, so handlers are removed in OnDisable to stop a disabled manager from
	/// still receiving stat and save updates.
	/// </summary>
	void OnEnable()
	{
		GameStatistics.gameStatUpdated += HandlegameStatUpdated;
		GameDataManager.gameSaveUpdated += HandlegameSaveUpdated;
		
		GooglePlayManager.ActionAchievementUpdated += HandleActionAchievementUpdated;
	}
	void OnDisable()
	{
		GameStatistics.gameStatUpdated -= HandlegameStatUpdated;
		GameDataManager.gameSaveUpdated -= HandlegameSaveUpdated;
		
		GooglePlayManager.ActionAchievementUpdated -= HandleActionAchievementUpdated;
	}
	
	void HandlegameSaveUpdated ()
	{
		LoadAchievementDetailsFromSaveData();
	}
	
	
	/// <summary>
	/// A reported result sets the local flag to whether the platform call succeeded; IDs not
	/// defined here are ignored.
	/// </summary>
	void HandleActionAchievementUpdated (GP_AchievementResult result)
	{
		if(achievementDetailsDict.ContainsKey(result.achievementId))
		{
			achievementDetailsDict[result.achievementId].SetAchievementStatus(result.IsSucceeded);
		}
	}
	
	/// <summary>
	/// The stat has already been updated when this runs, so stat.Count is the new value compared
	/// against each threshold.
	/// </summary>
	void HandlegameStatUpdated (string statID, GameStat stat, int amountAdded)
	{
		// Check if any stats have unlocked achievements
		CheckAchievements(statID, stat, amountAdded);
		// Saves after every stat update, even when no achievement was affected.
		SaveAchievements();
	}
	
	/// <summary>
	/// Only clears the in-memory flags; nothing is written to the save or sent to the platform
	/// here.
	/// </summary>
	public void ResetAllAchievementsLocal()
	{
		foreach(KeyValuePair<string, VELTEREL_Achievement> achKVP in achievementDetailsDict)
		{
			achKVP.Value.SetAchievementStatus(false);
		}
	}
	
	/// <summary>
	/// Thresholds are compared with the stat count by the given criteria, so GT with 9 needs a
	/// count of at least 10, and GT with 0 unlocks on the first increment. Achievement IDs must be
	/// unique, since they are added to a dictionary with Add.
	/// </summary>
	void DefineAchievements()
	{
        CreateAchievement("YOUR_ACHIEVEMENT_ID_01", "STAT_HARD_WIN_COUNT", 9, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_02", "STAT_HARD_WIN_COUNT", 24, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_03", "STAT_INSANE_WIN_COUNT", 9, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_04", "STAT_INSANE_WIN_COUNT", 24, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_05", "STAT_PLANET_SCAN_COUNT", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_06", "STAT_PLANET_SCAN_COUNT", 19, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_07", "STAT_PLANET_SCAN_COUNT", 49, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_08", "STAT_TOTAL_GATHERED_WITH_SCANS", 8999, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_09", "STAT_COINS_COLLECTED", 99999, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_10", "STAT_METEOR_STRIKES_CALLED", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_11", "STAT_METEOR_STRIKES_CALLED", 9, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_12", "STAT_METEOR_STRIKES_CALLED", 24, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_13", "STAT_PLANETS_CAPTURED", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_14", "STAT_PLANETS_CAPTURED", 9, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_15", "STAT_PLANETS_CAPTURED", 14, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        // LT with 10 unlocks once the stored best time is below 10, for example 9.
        CreateAchievement("YOUR_ACHIEVEMENT_ID_16", "STAT_BEST_CAPTURE_PLANET_TIME", 10, VELTEREL_Achievement.UnlockCriteria.LT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_17", "STAT_CAPTURE_PLANET_NEREUS", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_18", "STAT_WEAPON_UPGRADE_COUNT", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_19", "STAT_WEAPON_UPGRADE_COUNT", 14, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_20", "STAT_WEAPON_UPGRADE_COUNT", 29, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_21", "STAT_WEAPON_UPGRADE_MAX_COUNT", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_22", "STAT_HIGHEST_XP_LEVEL", 9, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_23", "STAT_HIGHEST_XP_LEVEL", 14, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_24", "STAT_HIGHEST_XP_LEVEL", 19, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
        CreateAchievement("YOUR_ACHIEVEMENT_ID_25", "STAT_BOUGHT_PREMIUM_PACK", 0, VELTEREL_Achievement.UnlockCriteria.GT, VELTEREL_Achievement.AchievementType.Normal);
	}
    void DebugAch()
    {
        foreach (KeyValuePair<string, VELTEREL_Achievement> achKVP in achievementDetailsDict)
        {
            Debug.Log("Acheiemvent " + achKVP.Key + ", stat: " + achKVP.Value.AssociatedStatID);
        }
    }
    /// <summary>
    /// Only the unlocked flag is taken from the save; stat, threshold and type always come from
    /// DefineAchievements. Saved entries whose ID is not defined are skipped, and a null result
    /// leaves current flags unchanged.
    /// </summary>
    void LoadAchievementDetailsFromSaveData()
    {
        Dictionary<string, VELTEREL_Achievement> achievementDetailsDictInSave = GameDataManager.Instance.GetGameAchievements();
        if(achievementDetailsDictInSave != null)
        {
            foreach(KeyValuePair<string, VELTEREL_Achievement> achKVP in achievementDetailsDictInSave)
            {
                if(achievementDetailsDict.ContainsKey(achKVP.Key))
                {
                    achievementDetailsDict[achKVP.Key].SetAchievementStatus(achKVP.Value.IsAchieved);
                }
            }
        }
        
        // Writes the merged set back so the save holds every defined achievement, including ones
        // that were missing from it.
        SaveAchievements();
    }
    void SaveAchievements()
    {
        GameDataManager.Instance.SaveAchievements(achievementDetailsDict);
    }
    
	/// <summary>
	/// Each achievement starts locked; the same instance goes into the per-stat list and the by-ID
	/// dictionary, and a duplicate achID makes the second Add throw.
	/// </summary>
	void CreateAchievement(string achID, string statID, int unlockCount, VELTEREL_Achievement.UnlockCriteria unlockCriteria, VELTEREL_Achievement.AchievementType type)
	{
		VELTEREL_Achievement achievement = new VELTEREL_Achievement(achID ,false, statID,unlockCount, unlockCriteria,type);

        if (!achievementsDictionary.ContainsKey(statID))
		{
			achievementsDictionary.Add(statID, new List<VELTEREL_Achievement>());
		}
		
		achievementsDictionary[statID].Add(achievement);
		
		achievementDetailsDict.Add(achID, achievement);
	}

    /// <summary>
    /// Stats with no defined achievements are ignored; otherwise every tier for the stat is tested,
    /// so one update can unlock several tiers at once.
    /// </summary>
    void CheckAchievements(string updatedStatID, GameStat updatedStat, int amounttAdded)
	{
		if(achievementsDictionary.ContainsKey(updatedStatID))
		{
			List<VELTEREL_Achievement> achListToCheck = achievementsDictionary[updatedStatID];
			
			for(int i = 0; i < achListToCheck.Count; i++)
			{
				ProcessAchievement(achListToCheck[i], updatedStat, amounttAdded);
			}
		}
	}

    
    
	/// <summary>
	/// Incremental achievements forward the amount added regardless of the threshold; the other
	/// types are compared against the current count and skipped once marked achieved locally.
	/// </summary>
	void ProcessAchievement(VELTEREL_Achievement ach, GameStat stat, int amountAdded)
	{
		if(ach.AchieveType == VELTEREL_Achievement.AchievementType.Incremental)
		{
			GooglePlayManager.Instance.IncrementAchievementById(ach.ID, amountAdded);
		}
		else
		{
			switch(ach.Criteria)
			{
				case VELTEREL_Achievement.UnlockCriteria.EQ:
					// EQ fires only when the count lands exactly on the threshold, so a jump past
					// it by more than one never matches.
					if(stat.Count == ach.UnlockCount && !ach.IsAchieved)
					{
                        GooglePlayManager.Instance.UnlockAchievementById(ach.ID);
					}
					break;
				case VELTEREL_Achievement.UnlockCriteria.GT:
					if(stat.Count > ach.UnlockCount && !ach.IsAchieved)
					{
                        GooglePlayManager.Instance.UnlockAchievementById(ach.ID);
					}
					break;
				case VELTEREL_Achievement.UnlockCriteria.LT:
					if(stat.Count < ach.UnlockCount && !ach.IsAchieved)
					{
                        GooglePlayManager.Instance.UnlockAchievementById(ach.ID);
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Same comparisons as ProcessAchievement but without the IsAchieved check and without the
	/// incremental path, so an already unlocked achievement is sent again.
	/// </summary>
	void ProcessAchievementRaw(VELTEREL_Achievement ach, GameStat stat)
	{
		switch(ach.Criteria)
		{
			case VELTEREL_Achievement.UnlockCriteria.EQ:
				if(stat.Count == ach.UnlockCount)
				{
                    GooglePlayManager.Instance.UnlockAchievementById(ach.ID);
				}
				break;
			case VELTEREL_Achievement.UnlockCriteria.GT:
				if(stat.Count > ach.UnlockCount)
				{
                    GooglePlayManager.Instance.UnlockAchievementById(ach.ID);
				}
				break;
			case VELTEREL_Achievement.UnlockCriteria.LT:
				if(stat.Count < ach.UnlockCount)
				{
                    GooglePlayManager.Instance.UnlockAchievementById(ach.ID);
				}
				break;
		}
	}
	
	/// <summary>
	/// Re-evaluates every defined achievement against the current stat values and re-sends unlocks
	/// for all that meet their threshold.
	/// </summary>
	public void RefreshAchievements()
	{
		foreach(KeyValuePair<string,List<VELTEREL_Achievement>> statListKVP in achievementsDictionary)
		{
			for(int i = 0; i < statListKVP.Value.Count; i++)
			{
                if (statListKVP.Value[i].AssociatedStatID == null)
                {
                    continue;
                }

                // Reads the stat fresh from GameStatistics instead of relying on a pending update.
                GameStat currentStat = GameStatistics.Instance.GetGameStat(statListKVP.Value[i].AssociatedStatID);
                ProcessAchievementRaw(statListKVP.Value[i], currentStat);
            }
		}
	}
	
}

/// <summary>
/// Serializable holder for one achievement definition plus its unlocked flag; the manager stores it
/// in the save through GameDataManager.
/// </summary>
[System.Serializable]
public class VELTEREL_Achievement
{
    public enum AchievementType { Normal, Incremental}
    public enum UnlockCriteria { GT, LT, EQ }

	private string id;
	private bool isAchieved;
	private string associatedStatID; 
	private int unlockCount;
	private UnlockCriteria unlockCriteria;
	private AchievementType achievementType;
	
	public VELTEREL_Achievement(string AchID,bool Achieved, string StatID, int count, UnlockCriteria criteria, AchievementType type)
	{
		id = AchID;
		isAchieved = Achieved;
		associatedStatID = StatID;
		unlockCount = count;
		unlockCriteria = criteria;
		achievementType = type;
	}
	
	public string ID
	{
		get{return id;}
	}
	public bool IsAchieved
	{
		get{return isAchieved;}
	}
	public string AssociatedStatID
	{
		get{return associatedStatID;}
	}
	public int UnlockCount
	{
		get{return unlockCount;}
	}
	public UnlockCriteria Criteria
	{
        get { return unlockCriteria; }
	}
	public AchievementType AchieveType
	{
        get { return achievementType; }
	}
	
	/// <summary>
	/// Copies every field from another instance, replacing this one's definition as well as its
	/// status.
	/// </summary>
	public void UpdateDetails(VELTEREL_Achievement ach)
	{
		this.id = ach.id;
		this.isAchieved = ach.isAchieved;
		this.associatedStatID = ach.associatedStatID; 
		this.unlockCount = ach.unlockCount;
		this.unlockCriteria = ach.unlockCriteria;
		this.achievementType = ach.achievementType;
	}
	
	/// <summary>
	/// Only the unlocked flag is mutable through the public members; the rest is fixed at
	/// construction or by UpdateDetails.
	/// </summary>
	public void SetAchievementStatus(bool status)
	{
		isAchieved = status;
	}

}
