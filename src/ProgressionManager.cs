/*
 * Tracks the player's experience points and level by mirroring the XP currency balance held by
 * StoreInfoLocal, and grants skill points when the level rises. Store balance updates flow into
 * UpdateDetails, which recomputes the level, the progress within it and the next level's
 * requirement, then fires level-up notifications. Startup waits for the store's init event, lifts
 * a negative XP balance to zero, then unregisters from the splash screen. Unlocks registered per
 * level are handed to the pooled level-up menu, and each level's list also gets a skill point
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla.Store;
using Soomla.Store.norlavia;
using static Tags;
using UnityEngine.SceneManagement;

public class ProgressionManager : Singleton<ProgressionManager> {

	/// <summary>
	/// GetXPForLevel squares the level and multiplies by this value, so level 3 needs 9 * 25 = 225.
	/// </summary>
	private const int ProgressionConstant = 25;
	private int xp;
	private int currLevel;
	private int currLevelXP;
	private int nextLevelXP;
	/// <summary>
	/// Level saved by RecordXPLevelBuffer; while adjustSkillPoints is set, the next UpdateDetails
	/// takes back one skill point for each level gained above it.
	/// </summary>
	private int xpLevelBuffer;
	private bool adjustSkillPoints;

	public bool initialized;

	Dictionary<int, Dictionary<string,string>> unlocksAtXPLevelDict = new Dictionary<int, Dictionary<string, string>>();

	public int CurrLevelXP { get { return currLevelXP; } }
	public int NextLevelXP { get { return nextLevelXP; } }

    public delegate void UpdateXPPoints();
    public static event UpdateXPPoints updateXPPoints;

    public delegate void LevelUp(int level);
    public static event LevelUp levelUpXPBar, levelUpNotification;

	public int XP {
		get {
			return xp;
		}
	}

	public int CurrLevel {
		get {
			return currLevel;
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		// Every scene load except the splash screen reloads XP and level from the store balance.
		if (SceneManager.GetActiveScene().name != Constants.GameLevels.Scene_Splash_Screen.ToString()) {
			xp = StoreInfoLocal.Instance.CurrencyBalances [StoreAssets.XP_ID];
			currLevel = GetLevelForXP(xp);
		}
	}

	private void OnEnable()
	{
		StoreInfoLocal.virtualCurrencyBalanceUpdated += HandlevirtualCurrencyBalanceUpdated;
		StoreInfoLocal.storeInfoLocalInitComplete += HandlestoreInfoLocalInitComplete;
		GameDataManager.gameSaveUpdated+=HandlegameSaveUpdated;
	}

	private void OnDisable()
	{
		StoreInfoLocal.virtualCurrencyBalanceUpdated -= HandlevirtualCurrencyBalanceUpdated;
		StoreInfoLocal.storeInfoLocalInitComplete -= HandlestoreInfoLocalInitComplete;
		GameDataManager.gameSaveUpdated-=HandlegameSaveUpdated;
	}

	private void HandlegameSaveUpdated ()
	{
	}

	private void HandlelevelUP(int newLevel, Dictionary<string, string> UnlocksDict)
	{
		GameObject UIlevel = GeneralPool.Instance.getItemFromPool(GameTags.UI,"LevelUpMenu");
		if (UIlevel != null) {
			UIlevel.GetComponent<LevelUpMenu>().Initialize(newLevel,UnlocksDict);
			}
		
	}

	private void HandlestoreInfoLocalInitComplete ()
	{
		xp = StoreInfoLocal.Instance.CurrencyBalances [StoreAssets.XP_ID];

		// A negative balance is topped up in the store by its absolute value, so -40 gives 40 and
		// leaves both the store and xp at zero.
		if (xp < 0) {
			StoreInventory.GiveItem (StoreAssets.XP_ID, Mathf.Abs(xp));
			xp = 0;
		}
		currLevel = GetLevelForXP(xp);

		UpdateDetails ();
		initialized = true;
		InitComplete();
	}

	private void HandlevirtualCurrencyBalanceUpdated (VirtualCurrency vc, int balance, int amountAdded)
	{
		if (vc.ItemId == StoreAssets.XP_ID) {
			xp = balance;
			UpdateDetails();
            if (updateXPPoints != null)
                updateXPPoints();
		}
	}

	private void InitComplete(){
		SplashScreen.UnRegisterSingleton(this.gameObject);
	}

	private void AdjustSkillPointWithBuffer()
	{
		// With buffer 4 and current level 6, two skill points are taken; the flag is cleared even
		// when nothing is taken.
		if (currLevel > xpLevelBuffer) {
			int difference = currLevel - xpLevelBuffer;
			StoreInventory.TakeItem (StoreAssets.SKILL_POINT_ID, difference);
		}
		adjustSkillPoints = false;
	}

	private void UpdateDetails()
	{
		xp = StoreInfoLocal.Instance.CurrencyBalances [StoreAssets.XP_ID];
		int newLevel = GetLevelForXP (xp);

		// Compared before currLevel is overwritten, so a jump from level 2 to 5 gives 3 skill
		// points and notifies once with level 5.
		if (newLevel > currLevel) {
			GiveSkillPoint(newLevel-currLevel);	//For multiple level inserts
            ShowLevelUpNotification(newLevel);
            if (levelUpNotification != null)
                levelUpNotification.Invoke(newLevel);
			GameStatistics.Instance.LogMaxStat("STAT_HIGHEST_XP_LEVEL",newLevel);
		}
		currLevel = newLevel;

		// Progress is the XP above the cumulative threshold of the current level.
		currLevelXP = xp - XPLevelHelper.GetCumulativeXPForLevel (currLevel);
		nextLevelXP = GetXPForLevel (currLevel + 1);

		if (adjustSkillPoints)
			AdjustSkillPointWithBuffer ();
	}
	
	private void ShowLevelUpNotification(int level)
	{
		UISystem.Instance.ShowLevelUpNotification (level);
	}

	public void GiveXP(int points)
	{
		StoreInventory.GiveItem (StoreAssets.XP_ID, points);
	}

	public void TakeXP(int points)
	{
		StoreInventory.TakeItem (StoreAssets.XP_ID, points);
	}

	private void GiveSkillPoint(int amount)
	{	
		StoreInventory.GiveItem (StoreAssets.SKILL_POINT_ID, amount);
	}

	public int GetSkillPointBalance()
	{
		return StoreInfoLocal.Instance.CurrencyBalances [StoreAssets.SKILL_POINT_ID];
	}

	public void RecordXPLevelBuffer()
	{
		xpLevelBuffer = currLevel;
		adjustSkillPoints = true;
	}

	public void ConsumeSkillPoint(int amount)
	{
		StoreInventory.TakeItem (StoreAssets.SKILL_POINT_ID, amount);
	}

	int GetLevelForXP(int xpp)
	{
		return XPLevelHelper.GetLevelForXP (xpp);
	}

	int GetXPForLevel(int level)
	{
		return (int) Mathf.Pow(level,2) * ProgressionConstant;
	}

	/// <summary>
	/// Tells XP bar listeners about the level, then opens the level-up menu with that level's
	/// unlocks.
	/// </summary>
	public void LevelUpEvent(int level)
	{
		if(levelUpXPBar!=null)
			levelUpXPBar(level);
		HandlelevelUP(level,GetUnlocksDictionary (level));
	}

	public void RegisterUnlocks(Dictionary<string, string> unlocks, int level)
	{
		if (!unlocksAtXPLevelDict.ContainsKey (level))
			unlocksAtXPLevelDict.Add (level, new Dictionary<string, string> ());

		List<string> keys = new List<string>(unlocks.Keys);
		List<string> values = new List<string> (unlocks.Values);

		// Dictionary.Add throws if an ID is already registered at this level, unlike
		// RegisterUnlock, which skips duplicates.
		for (int i=0; i<unlocks.Count; i++)
			unlocksAtXPLevelDict [level].Add (keys [i], values [i]);
	}

	public void RegisterUnlock(string ID, string Name, int level)
	{
		if (!unlocksAtXPLevelDict.ContainsKey (level))
			unlocksAtXPLevelDict.Add (level, new Dictionary<string, string> ());

			if(!unlocksAtXPLevelDict[level].ContainsKey(ID))
		unlocksAtXPLevelDict [level].Add (ID, Name);
	}

	public Dictionary<string, string> GetUnlocksDictionary(int level)
	{
		// Registering the skill point first creates the level's entry if needed, so the lookup
		// below always finds it.
		RegisterUnlock (StoreAssets.SKILL_POINT_ID, StoreAssets.SKILL_POINT.Name, level);

		return unlocksAtXPLevelDict [level];
	}
}
