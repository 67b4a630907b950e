/*
 * Keeps the player's progress in memory and persists it as one binary-serialized SaveData file
 * under Application.persistentDataPath. The progress covers planets and their stages, unit upgrade
 * levels, stats, achievements, currency and item balances, planetary system locks and reward
 * notification IDs. Initialisation builds default records from the PlanetSystemDetails and
 * UnitDetails singletons, then either merges an existing file over those defaults or writes a
 * fresh one. Several setters change the in-memory maps and call Save at once, while balance
 * updates schedule a delayed save through a coroutine that a direct Save cancels. Save always
 * rewrites the whole file, and a file that fails to deserialize is deleted and replaced with reset
 * data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using Soomla.Store;
using Soomla.Store.norlavia;
/// <summary>
/// Single scene-wide store for save data, driven through the IInitCallBack Init entry point; every
/// getter assumes InitDataManager has already built the maps.
/// </summary>
public class GameDataManager : Singleton<GameDataManager>, IInitCallBack
{
	/// <summary>
	/// Appended directly to persistentDataPath with no separator, so the leading slash is what puts
	/// the file inside that folder.
	/// </summary>
	private const string SaveFileName = "/PData.pds";
	public delegate void GameDataManagerEvent();
	/// <summary>
	/// Raised only by OverWriteSaveData, after the new data has been merged and written.
	/// </summary>
	public static event GameDataManagerEvent gameSaveUpdated;
	#region SAVE_DATA
	private Dictionary<string, PlanetData> planetsDataDict;
	private Dictionary<string, UnitsData> unitsDataDict;
	private Dictionary<string, GameStat> gameStats;
	private Dictionary<string, VELTEREL_Achievement> gameAchievements;
	private List<CurrencyData> currencyDataList;
	private List<VirtualItemsData> virtualItemsDataList;
	private List<PlanetarySystemsData> psystemsDataList;
	/// <summary>
	/// Created inline rather than in InitDataManager, so it already exists before initialisation,
	/// and the new-save path writes whatever it holds at that moment.
	/// </summary>
	private List<string> _rewardNotificationIDList = new List<string>();
	#endregion
	/// <summary>
	/// These two flags gate AutoSaveIn: while either is true, a new delayed save is not scheduled.
	/// </summary>
	private bool isBusyWaitingForAutoSave = false;
	private bool isBusySaving = false;
	private Coroutine autoSaveCoroutine = null;
	/// <summary>
	/// Reset to "none" by ResetData; a brand-new file stores "0" on disk but leaves this field
	/// unchanged.
	/// </summary>
	private string lastCompleteStageID = "none";  // To store when starting a complete new game
	private string sessionLastCompletedStageID = "none"; // To track the completedStages for the current session, for displaying what is the last completed stage in the result screen
	public string SessionLastCompletedStageID {get{return sessionLastCompletedStageID;}}

	//Init callBack interface mtd
	public void Init(System.Action callBack){
		InitDataManager ();
		InitComplete ();
		callBack.Invoke ();
	}
	void InitComplete ()
	{
		SplashScreen.UnRegisterSingleton (gameObject);   //unregister
	}
	public void InitDataManager ()  
	{
		//init maps
		planetsDataDict = new Dictionary<string, PlanetData> ();
		unitsDataDict = new Dictionary<string, UnitsData> ();
		gameStats = new Dictionary<string, GameStat> ();
		gameAchievements = new Dictionary<string, VELTEREL_Achievement> ();
		currencyDataList = new List<CurrencyData> ();
		virtualItemsDataList = new List<VirtualItemsData> ();
		psystemsDataList = new List<PlanetarySystemsData> ();

		InitPlanetsDataDict ();
		InitUnitsDataDict ();
		InitCurrencyDetails();
		InitVirtualItemsDetails();
		InitPSystemsDataList ();

		//load save if exists
		if (File.Exists (Application.persistentDataPath + SaveFileName)) {
			Load ();
		} else {
			Save ();
		}
	}
	//=====================SAVELOAD=====================
	public void Save () // will override if the data file already exist
	{
		// A direct save writes the same in-memory state a pending autosave would, so the waiting
		// coroutine is stopped to avoid a second write.
		if (isBusyWaitingForAutoSave && autoSaveCoroutine != null) {
			StopCoroutine (autoSaveCoroutine);
		}
		isBusyWaitingForAutoSave = false;
		isBusySaving = true;
		SaveData savedata;

		// For a brand-new file, planets, units, currencies, items and systems are reset to
		// defaults before writing, so earlier in-memory changes are dropped. Stats and
		// achievements are written as empty maps, and the last stage is written as "0".
		if (!File.Exists (Application.persistentDataPath + SaveFileName)) {
	//new save
			savedata = new SaveData ();
			//init all data to default values
			planetsDataDict.Clear ();
			unitsDataDict.Clear ();

			List<PlanetData> planetdataList = new List<PlanetData> ();
			List<UnitsData> ulist = new List<UnitsData> ();

			InitPlanetsDataDict ();
			InitUnitsDataDict ();
			InitCurrencyDetails();
			InitVirtualItemsDetails();
			InitPSystemsDataList ();

			Dictionary<string, PlanetData>.ValueCollection pcol = planetsDataDict.Values;
			foreach (PlanetData pdata in pcol) {
				planetdataList.Add (pdata);
			}
			Dictionary<string, UnitsData>.ValueCollection ucol = unitsDataDict.Values;
			foreach (UnitsData u in ucol) {
				ulist.Add (u);
			}

			savedata.PlanetsDataList = planetdataList;
			savedata.UnitsDataList = ulist;
			savedata.LastCompletedStageID = "0";
			savedata.GameStats = new Dictionary<string, GameStat> ();
			savedata.GameAchievements = new Dictionary<string, VELTEREL_Achievement> ();
			savedata.currencyDataList = currencyDataList;
			savedata.virtualItemsData = virtualItemsDataList;
			savedata.PlanetarySystemsDataList = psystemsDataList;
			savedata.RewardNotificationIDList = _rewardNotificationIDList;
			//save to file
			BinaryFormatter bf = new BinaryFormatter();
			FileStream f = File.Create (Application.persistentDataPath + SaveFileName);
			bf.Serialize (f,savedata);
			f.Close ();
		} else {
	//overwrite existing save file
			savedata = new SaveData ();
			List<PlanetData> planetdataList = new List<PlanetData> ();
			List<UnitsData> ulist = new List<UnitsData> ();
			Dictionary<string, PlanetData>.ValueCollection pcol = planetsDataDict.Values;
			foreach (PlanetData pdata in pcol) {
				planetdataList.Add (pdata);
			}
			savedata.PlanetsDataList = planetdataList;
			Dictionary<string, UnitsData>.ValueCollection ucol = unitsDataDict.Values;
			foreach (UnitsData u in ucol) {
				ulist.Add (u);
			}
			savedata.LastCompletedStageID = lastCompleteStageID;
			savedata.GameStats = gameStats;
			savedata.GameAchievements = gameAchievements;
			savedata.UnitsDataList = ulist;
			savedata.currencyDataList = currencyDataList;
			savedata.virtualItemsData = virtualItemsDataList;
			savedata.PlanetarySystemsDataList = psystemsDataList;
			savedata.RewardNotificationIDList = _rewardNotificationIDList;

			BinaryFormatter bf = new BinaryFormatter();
			FileStream f = File.Create (Application.persistentDataPath + SaveFileName);
			bf.Serialize (f,savedata);
			f.Close ();
		}
		isBusySaving = false;
	}
	public void Load () // loads game
	{
		if (File.Exists (Application.persistentDataPath + SaveFileName )) {
			BinaryFormatter bf = new BinaryFormatter ();
			// The file is opened through a writer, but only its BaseStream is handed to the
			// formatter for reading.
			using (StreamWriter file = new StreamWriter(File.Open (Application.persistentDataPath + SaveFileName,FileMode.Open))) {
				try{
					SaveData savedata = (SaveData)bf.Deserialize (file.BaseStream);
					LoadSaveData(savedata);
				} catch(System.Exception e){
					Debug.Log ("Error loading save file! Overwriting new one..." + e.Message);
					file.Close ();
					//then delete save
					File.Delete (Application.persistentDataPath + SaveFileName);
					ResetData ();
					Save(); //then save
				}
			}
		} else {
			Debug.LogWarning ("*******" + " SAVE FILE NOT FOUND, SAVING A NEW FILE" + "***********");
			Save ();
		}
	}
	/// <summary>
	/// Merges loaded records over the defaults instead of replacing them wholesale. Planets with
	/// known IDs receive the loaded flags and scanner list, and unknown planet IDs are added as
	/// they are. Units whose names are not in the defaults are dropped.
	/// </summary>
	private void LoadSaveData(SaveData sdata){
		//assign loaded data to current data maps,lists and variables
		for (int i = 0; i < sdata.PlanetsDataList.Count; i++) {
			if (planetsDataDict.ContainsKey (sdata.PlanetsDataList [i].planetID)) {
				planetsDataDict [sdata.PlanetsDataList [i].planetID].planetID = sdata.PlanetsDataList [i].planetID;
				planetsDataDict [sdata.PlanetsDataList [i].planetID].isCaptured = sdata.PlanetsDataList [i].isCaptured;
				planetsDataDict [sdata.PlanetsDataList [i].planetID].isUnlocked = sdata.PlanetsDataList [i].isUnlocked;
				planetsDataDict [sdata.PlanetsDataList [i].planetID].ScannerData = sdata.PlanetsDataList [i].ScannerData;
				List<PlanetStageData> stagedataList = planetsDataDict [sdata.PlanetsDataList [i].planetID].stages;
				List<PlanetStageData> loadedStageDataList = sdata.PlanetsDataList [i].stages;
				// Stage j is only looked up while j is below the loaded stage count, but the match
				// is by stageID anywhere in the loaded list. For example, with 5 default stages
				// and 3 loaded ones, stages 3 and 4 always keep their defaults.
				for(int j = 0; j < stagedataList.Count;j++){
					if(j < loadedStageDataList.Count){
						PlanetStageData psd = stagedataList[j];
						PlanetStageData newPsd = loadedStageDataList.FirstOrDefault(p=>p.stageID.Equals(psd.stageID));
						if(newPsd != null){
							stagedataList[j] = newPsd;
						}
					}
				}
			} else {
				planetsDataDict.Add (sdata.PlanetsDataList [i].planetID, sdata.PlanetsDataList [i]);
			}
		}
		for (int i = 0; i < sdata.UnitsDataList.Count; i++) {
			if (unitsDataDict.ContainsKey (sdata.UnitsDataList [i].name)) {
				unitsDataDict [sdata.UnitsDataList [i].name] = sdata.UnitsDataList [i];
			}
		}

		lastCompleteStageID = sdata.LastCompletedStageID;
        // An empty or missing map in the file gives a fresh empty map rather than keeping the
        // current one.
        if (sdata.GameStats != null && sdata.GameStats.Count > 0)
        {
            gameStats = sdata.GameStats;
        }
        else
        {
            gameStats = new Dictionary<string, GameStat>();
        }
		if (sdata.GameAchievements != null && sdata.GameAchievements.Count > 0) {
			gameAchievements = sdata.GameAchievements;
		} else {
			gameAchievements = new Dictionary<string, VELTEREL_Achievement>();
		}
		// Same index-bounded merge by ID as the stages. For example, defaults [coins, XP, skill]
		// and file [skill, coins]: index 0 takes the file's coins, XP is not found and stays 0,
		// and index 2 is skipped because 2 is not below 2, so skill stays 0.
		if(sdata.currencyDataList != null && sdata.currencyDataList.Count > 0){
			for(int i = 0; i < currencyDataList.Count;i++){
				if(i < sdata.currencyDataList.Count){
					CurrencyData cd = currencyDataList[i];
					CurrencyData newCd = sdata.currencyDataList.FirstOrDefault(p=>p.soomlaCurrencyID.Equals(cd.soomlaCurrencyID));
					if(newCd != null){
						currencyDataList[i] = newCd;
					}
				}
			}
		} else {
			//In case if no data is save in the file which will happen when we are overriding the data file, reinit
			InitCurrencyDetails();
		}
		if(sdata.virtualItemsData != null && sdata.virtualItemsData.Count > 0){
			for(int i = 0; i < virtualItemsDataList.Count;i++){
				if(i < sdata.virtualItemsData.Count){
					VirtualItemsData vid = virtualItemsDataList[i];
					VirtualItemsData newVid = sdata.virtualItemsData.FirstOrDefault(p=>p.soomlaVirtualItemID.Equals(vid.soomlaVirtualItemID));
					if(newVid != null){
						virtualItemsDataList[i] = newVid;
					}
				}
			}
		} else {
			//In case if no data is save in the file which will happen when we are overriding the data file, reinit
			InitVirtualItemsDetails();
		}
		if(sdata.PlanetarySystemsDataList != null && sdata.PlanetarySystemsDataList.Count > 0){
			for(int i = 0; i < psystemsDataList.Count;i++){
				if(i < sdata.PlanetarySystemsDataList.Count){
					PlanetarySystemsData psd = psystemsDataList[i];
					PlanetarySystemsData newSysd = sdata.PlanetarySystemsDataList.FirstOrDefault(p=>p.systemID.Equals(psd.systemID));
					if(newSysd != null){
						psystemsDataList[i] = newSysd;
					}
				}
			}
		} else {
			//In case if no data is save in the file which will happen when we are overriding the data file, reinit
			InitPSystemsDataList();
		}
		//rewardnotifications
		if (sdata.RewardNotificationIDList != null && sdata.RewardNotificationIDList.Count > 0) {
			_rewardNotificationIDList = sdata.RewardNotificationIDList;
		}
	}

	//=========== planetary systems
	void InitPSystemsDataList(){
		psystemsDataList.Clear ();
		List<NORLAVIA_PlanetarySystem> allSystems = Singleton<PlanetSystemDetails>.Instance.PlanetarySystems;
		for (int i = 0; i < allSystems.Count; i++) {
			PlanetarySystemsData data  = new PlanetarySystemsData();
			data.systemID = allSystems[i].ID;
			if(i != 0){
				data.isLocked = true;
			}	
			psystemsDataList.Add(data);
		}
	}
	//=========Init At start
	void InitPlanetsDataDict ()
	{
		planetsDataDict.Clear ();
		List<NORLAVIA_Planet> planets = Singleton<PlanetSystemDetails>.Instance.Planets;
		for (int i = 0; i < planets.Count; i++) {
			PlanetData pdata = new PlanetData ();
			pdata.planetID = planets [i].ID;
			pdata.isUnlocked = planets [i].isDefaultUnlocked;
			List<NORLAVIA_PlanetStage> stages = planets [i].stages;
			List<PlanetStageData> sdataList = new List<PlanetStageData> ();
			for (int j = 0; j < stages.Count; j++) {
				PlanetStageData psdata = new PlanetStageData ();
				psdata.stageID = stages [j].ID;
				sdataList.Add (psdata);
			}
			pdata.stages = sdataList;
			List<PlanetScannerDetails> sdetails = new List<PlanetScannerDetails> ();
			pdata.ScannerData = sdetails;
			planetsDataDict.Add (planets [i].ID, pdata);
		}
	}

	/// <summary>
	/// Every unit known to UnitDetails starts at upgrade level one; a duplicate unit name would
	/// make Add throw.
	/// </summary>
	void InitUnitsDataDict ()
	{
		unitsDataDict.Clear ();
		List<string> allUnits = Singleton<UnitDetails>.Instance.GetAllUnits ();
		for (int i = 0; i < allUnits.Count; i++) {
			UnitsData udata = new UnitsData ();
			udata.name = allUnits [i];
			udata.currentUpgLevel = UpgradeChain.UnitUpgradeLevel.one;
			unitsDataDict.Add (allUnits [i], udata);
		}
	}
	/// <summary>
	/// The entry order set here is the order that LoadSaveData's index-bounded merge walks.
	/// </summary>
	void InitCurrencyDetails(){
		if (currencyDataList == null) {
			currencyDataList = new List<CurrencyData> ();
		}
		currencyDataList.Clear ();
		AddNewCurrencyEntry(StoreAssets.COINS_ITEM_ID, 0);
		AddNewCurrencyEntry(StoreAssets.XP_ID, 0);
		AddNewCurrencyEntry(StoreAssets.SKILL_POINT_ID, 0);

	}
	void InitVirtualItemsDetails(){
		if (virtualItemsDataList == null) {
			virtualItemsDataList = new List<VirtualItemsData> ();
		}
		virtualItemsDataList.Clear ();
		AddNewVirtualItemEntry(StoreAssets.DOUBLE_DAMAGE_ID,0);
		AddNewVirtualItemEntry(StoreAssets.DOUBLE_RATE_ID,0);
		AddNewVirtualItemEntry(StoreAssets.SHIELD_ID,0);
		AddNewVirtualItemEntry(StoreAssets.SCANNER_LARGE_ID,0);
		AddNewVirtualItemEntry(StoreAssets.SCANNER_MEDIUM_ID,0);
		AddNewVirtualItemEntry(StoreAssets.SCANNER_SMALL_ID,0);
		AddNewVirtualItemEntry(StoreAssets.METEOR_STRIKE_ID,0);

	}
	void AddNewVirtualItemEntry(string id, int balance){
		VirtualItemsData data = new VirtualItemsData (id, balance);
		virtualItemsDataList.Add (data);
	}
	void AddNewCurrencyEntry(string id, int balance){
		CurrencyData data = new CurrencyData (id, balance);
		currencyDataList.Add (data);
	}
	//================================================
	public void SetStageStatus (string stageid,string planetname, DifficultyLevel.name difflevel, bool status)
	{
		if (!Singleton<PlanetSystemDetails>.Instance.GetPlanetIDForStage (stageid).Equals (planetname)) {
			return;
		}
		lastCompleteStageID = stageid;
		sessionLastCompletedStageID = stageid;
		switch (difflevel) {
		case DifficultyLevel.name.Normal:
			planetsDataDict [planetname].stages.Where (p => p.stageID == stageid).First ().isNormalCompleted = status;
			break;
		case DifficultyLevel.name.Hard:
			if (GetStageCompletionStatus (stageid, planetname, DifficultyLevel.name.Normal)) {
				planetsDataDict [planetname].stages.Where (p => p.stageID == stageid).First ().isHardCompleted = status;
			}
			break;
		case DifficultyLevel.name.Extreme:
			if (GetStageCompletionStatus (stageid, planetname, DifficultyLevel.name.Hard)) {
				planetsDataDict [planetname].stages.Where (p => p.stageID == stageid).First ().isInsaneCompleted = status;
			}
			break;
		}
		//sets planet select prompt to the current planetary system
		CurrentGame.psystemSelectPrompt = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystemIndex(CurrentGame.currentSystemID);
		Save ();
	}
	public void SetCurrentLevelComplete(){
		// The planet key comes from CurrentGame.currentPlanet.ToString(), so it must match the
		// planet IDs used as dictionary keys.
		SetStageStatus (CurrentGame.currentStage.ID, CurrentGame.currentPlanet.ToString (), CurrentGame.currentDifficultyChosen, true);
	}

	//Get Each stages status
	public bool GetStageCompletionStatus (string stageid, string planetName, DifficultyLevel.name difflevel)
	{
		bool completed = false;
		switch (difflevel) {
		case DifficultyLevel.name.Normal: 
			completed = planetsDataDict [planetName].stages.Where (s => s.stageID == stageid).First ().isNormalCompleted;
			break;
		case DifficultyLevel.name.Hard:
			completed = planetsDataDict [planetName].stages.Where (s => s.stageID == stageid).First ().isHardCompleted;
			break;
		case DifficultyLevel.name.Extreme:	
			completed = planetsDataDict [planetName].stages.Where (s => s.stageID == stageid).First ().isInsaneCompleted;
			break;
		}
		return completed;
	}
	/// <summary>
	/// Resolves the owning planet from PlanetSystemDetails, then defers to the three-argument
	/// overload.
	/// </summary>
	public bool GetStageCompletionStatus (string stageid, DifficultyLevel.name difflevel)
	{
		string planetName = Singleton<PlanetSystemDetails>.Instance.GetPlanetIDForStage (stageid);
		return GetStageCompletionStatus (stageid, planetName, difflevel);
	}

	//==Planet Scanners
	public void SetPlanetScannerData (string planetName, string scannerName, Vector3 pos)
	{
		PlanetScannerDetails p = new PlanetScannerDetails ();
		p.scannerName = scannerName;
		p.position = pos;
		planetsDataDict [planetName].ScannerData.Add (p);
		Save ();
	}
	public List<PlanetScannerDetails> GetAllScannersFor (string planetName)
	{
		// Returns a new list, so adding or removing entries does not touch the stored one, but the
		// detail objects themselves are shared.
		List<PlanetScannerDetails> slist = new List<PlanetScannerDetails> (planetsDataDict [planetName].ScannerData);
		return slist;
	}
	//================================================
	public void SetUnitUpgradeLevel (string unitname, UpgradeChain.UnitUpgradeLevel level)
	{
		unitsDataDict [unitname].currentUpgLevel = level;
		Save ();
	}
	public UpgradeChain.UnitUpgradeLevel GetUnitUpgradeLevel (string unitname)
	{
		// An unknown unit name throws KeyNotFoundException here, which is logged; the method then
		// falls back to level one.
		try {
			return unitsDataDict [unitname].currentUpgLevel;
		} catch (System.Exception ex) {
			print (ex.Message);
		}
		return UpgradeChain.UnitUpgradeLevel.one;
	}
	//==============================================
	public string GetLastCompletedStageID ()
	{
		return lastCompleteStageID;
	}
	public bool GetLockStatusOfStage (NORLAVIA_PlanetStage stage)
	{
		bool lockStatus = true;
		// An unlockLevelID of "0" marks a stage that is open from the start; any other stage stays
		// locked until its prerequisite stage is completed on Normal.
		if (stage.unlockLevelID.Equals ("0")) {
			lockStatus = false;
		} else {
			lockStatus = !GetStageCompletionStatus (stage.unlockLevelID, DifficultyLevel.name.Normal);
		}
		return lockStatus;	
	}
	public bool GetLockStatusOfPlanetarySystem(string systemID){
		// An unknown system ID is reported as locked.
		PlanetarySystemsData psdata = psystemsDataList.FirstOrDefault (p => p.systemID == systemID);
		if (psdata != null) {
			return psdata.isLocked;
		}
		return true;
	}
	//================= GameStats Helpers =========================
	public Dictionary<string,GameStat> GetGameStats(){
		if (gameStats != null) {
			// Shallow copy: callers can add or remove keys freely, but the GameStat objects are
			// shared with the stored map.
			Dictionary<string, GameStat> gsCopy = new Dictionary<string, GameStat>(gameStats);
			return gsCopy;
		}
		return null;
	}
	public List<GameStat> GetGameStatsList(){
		if (gameStats != null) {
			List<GameStat> sList = new List<GameStat> (gameStats.Values);
			return sList;
		}
		return null;
	}
	public void SaveStats(Dictionary<string,GameStat> stats){
		// Replaces the in-memory map only; it reaches disk on the next Save.
		gameStats = stats;
	}
	//=================Achievement=====================
	public Dictionary<string,VELTEREL_Achievement> GetGameAchievements(){
		if (gameAchievements != null) {
			Dictionary<string, VELTEREL_Achievement> achvCopy = new Dictionary<string, VELTEREL_Achievement> (gameAchievements);
			return achvCopy;
		}
		return null;
	}
	public void SaveAchievements(Dictionary<string, VELTEREL_Achievement> achievements){
		gameAchievements = achievements;
	}
	//================================================
	public void SetPlanetUnLockStatus (bool val, string planetID)
	{
		if (planetsDataDict.ContainsKey (planetID)) {
			planetsDataDict [planetID].isUnlocked = val;
		}
		Save ();
	}
	public bool GetPlanetUnLockStatus (string planetID)
	{
		if (planetsDataDict.ContainsKey (planetID)) {
			return planetsDataDict [planetID].isUnlocked;
		} 
		return false;
	}
	public void SetPlanetCaptureStatus (bool val, string planetID)
	{
		if (planetsDataDict.ContainsKey (planetID)) {
			planetsDataDict [planetID].isCaptured = val;
		}
		Save ();
	}
	public bool GetPlanetCaptureStatus (string planetID)
	{
		return true; // all planets are captured
	}
	//================for debug in the editor===================
	public SaveData CreateNewSaveFromCurrent ()
	{
		SaveData savedata = new SaveData ();
		savedata.PlanetsDataList = planetsDataDict.Values.ToList ();
		savedata.UnitsDataList = unitsDataDict.Values.ToList ();
		savedata.LastCompletedStageID = lastCompleteStageID;
		savedata.GameStats = gameStats;
		savedata.GameAchievements = gameAchievements;
		savedata.currencyDataList = currencyDataList;
		savedata.virtualItemsData = virtualItemsDataList;
		savedata.PlanetarySystemsDataList = psystemsDataList;
		return savedata;
	}
	public void OverWriteSaveData (SaveData saveData)
	{
		// Uses the same merge rules as loading, writes the result, then notifies subscribers.
		LoadSaveData (saveData);
		Save ();
		if (gameSaveUpdated != null) {
			gameSaveUpdated ();
		}
	}
	//==========new additions===============
	public void UpdateCurrencyDetails(VirtualCurrency currency, int balance){
		// Rebuilds the default entries when the list is empty. An ID that matches no entry is
		// ignored, but an autosave is still scheduled.
		if (currencyDataList == null || currencyDataList.Count == 0) {
			//In case if no data is save in the file which will happen when we are overriding the data file, reinit
			InitCurrencyDetails();
		}
		CurrencyData cd = currencyDataList.Find (p => p.soomlaCurrencyID.Equals (currency.ItemId));
		if (cd != null) {
			cd.balance = balance;
		}
		AutoSaveIn (5);		
	}
	public void UpdateVirtualItemDetails(VirtualGood virtualGood, int balance){
		if (virtualItemsDataList == null || virtualItemsDataList.Count == 0) {
			//In case if no data is save in the file which will happen when we are overriding the data file, reinit
			InitVirtualItemsDetails();
		}
		VirtualItemsData vid = virtualItemsDataList.Find (p => p.soomlaVirtualItemID.Equals (virtualGood.ItemId));
		if (vid != null) {
			vid.balance = balance;
		}
		AutoSaveIn (5);
	}
	public List<CurrencyData> GetAllCurrencyData(){
		List<CurrencyData> cdCopy = new List<CurrencyData> (currencyDataList);
		return cdCopy;
	}
	public List<VirtualItemsData> GetAllVirtualItemsData(){
		List<VirtualItemsData> viCopy = new List<VirtualItemsData>(virtualItemsDataList);
		return viCopy;
	}
	//========================reward notifications==============================
	public List<string> GetRewardNotificationIDS(){
		// Returns the live list, not a copy, so callers' changes are written by the next Save.
		return _rewardNotificationIDList;
	}
	public void SetRewardID(string id){
		// Duplicates are not added, but the file is rewritten either way.
		if (!_rewardNotificationIDList.Contains (id)) {
			_rewardNotificationIDList.Add (id);
		}
		Save ();
	}
	//====================
	void AutoSaveIn (int seconds)
	{
		// At most one delayed save is pending at a time. For example, an update at 0 s starts a 5
		// s wait; an update at 2 s is not scheduled, yet its value is already in memory and is
		// written at 5 s.
		if (isBusyWaitingForAutoSave || isBusySaving) {
			return;
		}
		isBusyWaitingForAutoSave = true;
		autoSaveCoroutine = StartCoroutine (AutoSave (seconds));
	}
	IEnumerator AutoSave (int afterSeconds)
	{
		yield return new WaitForSeconds (afterSeconds);
		// Save already clears the waiting flag; the lines below also drop the finished coroutine
		// handle.
		Save ();
		isBusyWaitingForAutoSave = false;
		autoSaveCoroutine = null;
	}
	void ResetData ()
	{
		// Resets only planets, units and the last stage; currencies, items, systems, stats and
		// achievements are left as they are.
		InitPlanetsDataDict ();
		InitUnitsDataDict ();
		lastCompleteStageID = "none";
	}
	void ResetAllUnits(){
		Dictionary<string, UnitsData>.ValueCollection ucol = unitsDataDict.Values;
		foreach (UnitsData u in ucol) {
			// Each call saves, so the file is rewritten once per unit; changing the unit's level
			// does not change the dictionary, so the enumeration stays valid.
			SetUnitUpgradeLevel (u.name, UpgradeChain.UnitUpgradeLevel.one);
		}
	}
	void ResetUnitsData ()
	{
		// Rebuilds units at level one and writes the result immediately.
		InitUnitsDataDict ();
		Save ();
	}

}
[System.Serializable]
public class PlanetScannerDetails
{
	public string scannerName;
	/// <summary>
	/// The position is kept as Vector3Serializable through its conversion operators; the setter
	/// uses the implicit one.
	/// </summary>
	private Vector3Serializable _position;
	public Vector3 position {
		get { 
			// A scanner whose position was never set reads back as Vector3.zero instead of
			// converting null.
			if (_position == null) {
				return Vector3.zero;
			} else {
				return (Vector3)(_position);
			}
		}
		set{ _position = value;}
	}
	public PlanetScannerDetails ()
	{
	}
}
[System.Serializable]
public class PlanetarySystemsData
{
	public string systemID;
	/// <summary>
	/// Defaults to false, so only InitPSystemsDataList or loaded data marks a system locked.
	/// </summary>
	public bool isLocked;

	public PlanetarySystemsData()
	{
	}

}
[System.Serializable]
public class PlanetStageData
{
	public string stageID;
	public bool isNormalCompleted;
	public bool isHardCompleted;
	/// <summary>
	/// Holds the Extreme difficulty result, as set by SetStageStatus.
	/// </summary>
	public bool isInsaneCompleted;

	public PlanetStageData ()
	{
	}
}
[System.Serializable]
public class CurrencyData
{
	public string soomlaCurrencyID;
	public int balance;
	/// <summary>
	/// The parameterless form yields an empty ID and a zero balance.
	/// </summary>
	public CurrencyData(){
		soomlaCurrencyID = string.Empty;
		balance = 0;
	}
	public CurrencyData(string id, int balance){
		this.soomlaCurrencyID = id;
		this.balance = balance;
	}
		
}
[System.Serializable]
public class VirtualItemsData
{
	public string soomlaVirtualItemID;
	public int balance;
	/// <summary>
	/// The parameterless form yields an empty ID and a zero balance.
	/// </summary>
	public VirtualItemsData(){
		soomlaVirtualItemID = string.Empty;
		balance = 0;
	}
	public VirtualItemsData(string itemID, int balance){
			this.soomlaVirtualItemID = itemID;
			this.balance = balance;
	}
}
[System.Serializable] 
public class Vector3Serializable{
	/// <summary>
	/// The private fields are still written by BinaryFormatter, which serializes every field
	/// regardless of access.
	/// </summary>
	float x;
	float y;
	float z;
	public Vector3Serializable(){
	}
	public Vector3Serializable (Vector3 vec3)
	{
		x = vec3.x;
		y = vec3.y;
		z = vec3.z;
	}
	public static implicit operator Vector3Serializable (Vector3 vec3)
	{
		return new Vector3Serializable (vec3);
	}

	/// <summary>
	/// Dereferences vec3s, so callers must rule out null first, as PlanetScannerDetails.position
	/// does.
	/// </summary>
	public static explicit operator Vector3 (Vector3Serializable vec3s)
	{
		return new Vector3 (vec3s.x, vec3s.y, vec3s.z);
	}
}
