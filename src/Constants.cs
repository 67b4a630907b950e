/*
 * Holds the shared game state as one serializable object: selection and touch state, enemy
 * counters, tag strings, layer masks and scene references for the lanes. LoadStaticLevelObjects
 * fills the lane lists from tagged scene objects. InitLaneDetails then builds the lane lookup
 * tables and tells GameManager they are ready, and the Get methods read those tables.
 * ClearStaticLevelObjects empties everything before the next load. ModifyGameConstants sets the
 * selection state, and ResetTouchParameters clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class Constants
{ 
    #region Fields

    /// <summary>
    /// Decides whether ResetTouchParameters sends currentSelectedUnitObject back to the pool; it is
    /// set through ModifyGameConstants.
    /// </summary>
    public bool itemSelected;
    public bool spawnCycle;

    /// <summary>
    /// Rises and falls with IncreaseEnemyCount and DecreaseEnemyCount and is clamped at zero, while
    /// totalEnemiesForSession only ever rises here.
    /// </summary>
    public int currentNumberOfEnemies;
    public int totalEnemiesForSession;

	//for speciifc object selection
	public int selectCount;
	public GameObject selectedSlot;
	public GameObject currentSelectedUnitObject;
	public GameObject selectedObject;

	public GameObject unitMenu; //for an object

	public SpriteRenderer[] renderers;
	public int initialCalmTime = 20; //The Initaial calm time in sec from game start
	public int spawnCycleStart;
    public int spawnDuration = 15;
	
	public Dictionary<string, bool > spawnCycleDictionary = new Dictionary<string, bool>(); 
	/// <summary>
	/// Each lane's inner map holds "laneEnemyCount" and "laneEnemyValue" as strings, both starting
	/// at "0", and is read through GetLaneDetails.
	/// </summary>
	public Dictionary<string, Dictionary<string, string>> LaneDetailsDict = new Dictionary<string, Dictionary<string, string>>(); 
	
	//Anomalies
	public int dunitCounter;

	//Static level objects from scene
	public GameObject persistentObjects;
	/// <summary>
	/// Filled by LoadStaticLevelObjects in name order; InitLaneDetails reads the first five entries
	/// of each of these lists by position.
	/// </summary>
	public List<GameObject> Lanes;
	public List<GameObject> Spawners;
	public List<GameObject> LaneStarts;
	public List<GameObject> LaneTargets;
	
	public Dictionary<string, GameObject> LaneDictionary = new Dictionary<string, GameObject>(); 
	public Dictionary<string, GameObject> LaneStartDict = new Dictionary<string, GameObject>(); 
	public Dictionary<string, GameObject> LaneTargetDict = new Dictionary<string, GameObject>(); 
	public Dictionary<string, GameObject> SpawnerDictionary = new Dictionary<string, GameObject>(); 
	
	public GameObject resourceMeter;
	public GameObject powerMeter;

	public List<GameObject> dropItemsList;

	public LayerMask enemyMask;
	public LayerMask UIMask;
	public LayerMask dunitMask;
	public LayerMask SM_RotatorMask;
	public LayerMask SM_FollowerMask;

	public Texture DashLineTex;
	

	#region For Items

	//Tags
	public string DUnit = "DUnit";
	public string GUISlot = "GUISlot";
	public string DUnitSlot = "DUnitSlot";
	public string BuildingSlot = "BuildingSlot";
	public string Enemy = "Enemy";
	public string Menu = "Menu";
	public string Power = "Power";
	public string Building = "Building";
	public string PersistentObjects = "PersistentObjects";
	public Color DoubleDamageColor =  Color.red;
	public Color DoubleRateOfFireColor = Color.green;

	#endregion

	public enum GameLevels{
		Scene_Main_Menu,
		Scene_Main_Level,
		Scene_Planetary_System,
		Scene_Planetary_System_Select,
		Scene_Splash_Screen,
		Scene_SurvivalMode_Select
	}

	#region Difficulty Level

	

	#endregion
	
	public enum UnitDetailsEnum {
		ResourceRequired,				//R
		PowerRequired,					//P

		RechargeTime,					//Rech

		Health,							//H
		Damage,							//Dmg
		TotalDamagePower,				//TotalPwr
		Range,							//RNG

		RateOfFire,						//RoF		//One shot every 1sec - Unit Attribute
		ChargeTime,						//ChrgTime	//Interval between 2 bullets - Projectile
		FireTime,						//FTime		//Total time spent waiting for the shot to launch
													//Only one bullet launched at a time per shot

		Name,							//Name
		UnitTypeTag, //Type				//Type
		Description,					//Desc

		Ability,						//Ability
		UnlockedAtXPLevel,				//XPlvl
		Upgrades						//Upgrades
	}

	public class GameConstants {
		public enum TunBool { False, True }
	}

	public enum UnitUpgradeLevel {
		one,
		two,
		three,
		four,
		five
	}


	#endregion

	#region Properties

	#endregion

	#region Methods
	public void InitLaneDetails() {
	
		// For i = 3 the keys are "Lane3", "Lane3Spawner", "Lane3Start" and "Lane3Target", bound to
		// index 2 of each sorted list. Dictionary.Add throws on a repeated key, so this must not
		// run again until ClearStaticLevelObjects has emptied the tables, and each list needs at
		// least five entries.
		for(int i=1;i<=5;i++){
			LaneDetailsDict.Add("Lane"+i, new Dictionary<string, string>());				
			LaneDetailsDict["Lane"+i].Add("laneEnemyCount","0");
			LaneDetailsDict["Lane"+i].Add("laneEnemyValue","0");
			
			spawnCycleDictionary.Add("Lane"+i,false);
			
			LaneDictionary.Add("Lane"+i,this.Lanes[i-1]);
			SpawnerDictionary.Add("Lane"+i+"Spawner",this.Spawners[i-1]);
			LaneStartDict.Add("Lane"+i+"Start",this.LaneStarts[i-1]);
			LaneTargetDict.Add("Lane"+i+"Target",this.LaneTargets[i-1]);
		}

		// Raised only after all five lanes are registered, so listeners can use the Get methods at
		// once.
		Singleton<GameManager>.Instance.LaneEssentialsLoadedEvent();
	
	}
	

	public GameObject GetLane(string laneName) {
		return  LaneDictionary[laneName];
		
	}

	/// <summary>
	/// Takes the bare lane key, for example "Lane2", and appends the suffix; a key that is absent
	/// throws KeyNotFoundException.
	/// </summary>
	public GameObject GetLaneStart(string laneName) {
		return  this.LaneStartDict[laneName+"Start"];
	}

	public GameObject GetLaneTarget(string laneName) {
		return  this.LaneTargetDict[laneName+"Target"];
	}

	public GameObject GetLaneSpawner(string laneName) {
		return  this.SpawnerDictionary[laneName+"Spawner"];
	}

	public string GetLaneDetails(string laneName, string parameter) {
		return  LaneDetailsDict[laneName][parameter];
	}

	/// <summary>
	/// Finds the lane by GameObject name; a lane at either end has one neighbour, and an inner lane
	/// picks one at random. With five lanes, index 0 gives Lanes[1], index 4 gives Lanes[3], and
	/// index 2 gives Lanes[1] or Lanes[3].
	/// </summary>
	public GameObject GetBesideLane(string lane)
	{
		int index = Lanes.FindIndex(p => p.name.Equals(lane));
		GameObject newLane;
		if(index == 0) 
		{
			newLane = Lanes[1];
		}
		else if(index == (Lanes.Count - 1)) 
		{
			newLane = Lanes[index-1];
		}
		else
		{
			// The int overload of Random.Range excludes its upper bound, so this yields 0 or 1
			// with equal odds.
			int chosenLane = Random.Range(0, 2);
			if(chosenLane == 0) 
			{
				newLane = Lanes[index - 1];
			}
			else
			{
				newLane = Lanes[index + 1];
			}
		}
		return newLane;
	}
	public void IncreaseEnemyCount() {
		this.currentNumberOfEnemies++;
		this.totalEnemiesForSession++;
	}
	
	public void DecreaseEnemyCount() {
		this.currentNumberOfEnemies--;
		if(this.currentNumberOfEnemies < 0) {
			this.currentNumberOfEnemies = 0;
		}
	}
	

	/// <summary>
	/// The held unit goes back to the pool only while a selection is active, but the references are
	/// cleared either way.
	/// </summary>
	public void ResetTouchParameters(){
		if(itemSelected && currentSelectedUnitObject != null)
		{
			Singleton<GeneralPool>.Instance.returnItemToPool(currentSelectedUnitObject);
		}
		renderers = null;
		itemSelected=false;
		selectCount=0;

		selectedSlot=null;	
		currentSelectedUnitObject=null;	
		selectedObject=null;
		unitMenu=null;

	}

	/// <summary>
	/// Returns the unit whatever itemSelected says, and raises DroppableObjectReturnedEvent only
	/// when something was actually returned.
	/// </summary>
	public void ReturnSelectedUnitObject()
	
	{
		if(currentSelectedUnitObject != null)
		{
			Singleton<GeneralPool>.Instance.returnItemToPool(currentSelectedUnitObject);
			currentSelectedUnitObject=null;
			Singleton<GameManager>.Instance.DroppableObjectReturnedEvent();
		}
	}
	
	// Used to Modify Game Constants at Run-time
	public void ModifyGameConstants(int selectCount, bool isSelected, GameObject selectedObj)
	{		
		this.selectCount = selectCount;
		itemSelected = isSelected;
		selectedSlot = selectedObj;
	}	

	#region Get Static Level Objects

	public void LoadStaticLevelObjects() {
	
		//Lanes
		LoadChildrenTo(this.Lanes, Tags.TagValues[(int)Tags.GameTags.Lane]);
		LoadChildrenTo(this.Spawners, Tags.TagValues[(int)Tags.GameTags.Spawner]);
		LoadChildrenTo(this.LaneStarts, Tags.TagValues[(int)Tags.GameTags.LaneStart]);
		LoadChildrenTo(this.LaneTargets, Tags.TagValues[(int)Tags.GameTags.LaneTarget]);
		

		
	}
	
	private void LoadChildrenTo(List<GameObject> list, string objectTag) {
		
		GameObject[] objarray = GameObject.FindGameObjectsWithTag(objectTag);
		
		// Sorting by name makes list positions follow object names rather than the order in which
		// the scene search returns them.
		objarray =  objarray.OrderBy(p=>p.name).ToArray();
		if(objarray != null){
			for(int i=0; i<objarray.Length; i++)
			{
				list.Add(objarray[i]);
			}
		}
	}
	/// <summary>
	/// Must run before LoadStaticLevelObjects and InitLaneDetails run again, because both append or
	/// Add rather than replace.
	/// </summary>
	public void ClearStaticLevelObjects() {
	
		//Lanes
		Lanes.Clear();
		Spawners.Clear();
		LaneTargets.Clear();
		LaneStarts.Clear();
		LaneDictionary.Clear();
		LaneStartDict.Clear();
		LaneTargetDict.Clear();
		spawnCycleDictionary.Clear();
		SpawnerDictionary.Clear();
		this.LaneDetailsDict.Clear();
		
		//meters
		resourceMeter = null;
		powerMeter = null;
	}
	
	#endregion
	
	#endregion
}
