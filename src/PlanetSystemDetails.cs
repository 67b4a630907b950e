/*
 * Loads the planetary-system catalogue from an XML text asset, decrypting the root's contents
 * first when the root holds at most one child node. A coroutine walks the tree as systems, then
 * planets, then stages, then detail elements, and fills flat lists plus two dictionaries keyed by
 * stage ID. It yields after each planet and each system, raises planetarySystemLoaded per finished
 * system, and calls the Init callback only once every system is parsed. The lookup methods all
 * read this loaded state and combine it with GameDataManager completion and capture status, so
 * they are only meaningful after Init has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using static Tags;

public class PlanetSystemDetails : Singleton<PlanetSystemDetails>, IInitCallBack
{
	// the xml asset
	public TextAsset PlanetSystemXML;
	// callback for the init method
	private System.Action initCallBack;

	public static event System.Action<NORLAVIA_PlanetarySystem> planetarySystemLoaded;

	[SerializeField]
	List<NORLAVIA_PlanetarySystem> _PlanetarySystems = new List<NORLAVIA_PlanetarySystem> ();
	[SerializeField]
	List<NORLAVIA_Planet> _Planets = new List<NORLAVIA_Planet> ();
	[SerializeField]
	List<NORLAVIA_PlanetStage> _PlanetStages = new List<NORLAVIA_PlanetStage> ();
	
	/// <summary>
	/// Stage ID to stage; Add throws on a duplicate stage ID anywhere in the XML.
	/// </summary>
	Dictionary<string, NORLAVIA_PlanetStage> _PlanetStagesDict = new Dictionary<string, NORLAVIA_PlanetStage>();
	/// <summary>
	/// Stage ID to its owning system; the system object is stored before its own fields are filled
	/// in later in the coroutine.
	/// </summary>
	Dictionary<string, NORLAVIA_PlanetarySystem> _PlanetarySystemForStageDict = new Dictionary<string, NORLAVIA_PlanetarySystem>();

	public void Init (System.Action callBack)
	{
		this.initCallBack = callBack;
		// Parsing runs as a coroutine, so the callback fires frames later, not before Init
		// returns.
		StartCoroutine (GetPlanetInfo ());
	}
	
	private void InitComplete ()
	{
		initCallBack ();
		SplashScreen.UnRegisterSingleton (this.gameObject);
	}

	XmlDocument CheckForEncryption(XmlDocument xmlDoc)
	{
		XmlElement rootElement = xmlDoc.DocumentElement;
		// A root with one child (or none) is read as a single encrypted blob; its inner XML is
		// decrypted and re-parsed in place as the real children.
		if(rootElement.ChildNodes.Count<=1)
		{
			string elementContents = XMLEncrypter.Decrypt(rootElement.InnerXml);
			rootElement.RemoveAll();
			rootElement.InnerXml = elementContents;
		}
		return xmlDoc;
	}

	private IEnumerator GetPlanetInfo ()
	{
		XmlDocument xmlDoc = new XmlDocument ();
		xmlDoc.LoadXml (PlanetSystemXML.text);
		xmlDoc = CheckForEncryption(xmlDoc);
		XmlNodeList planetSystems = xmlDoc.DocumentElement.ChildNodes;
		
		for(int i=0;i<planetSystems.Count-1;i++)
		{
			XmlNodeList planets = planetSystems[i].ChildNodes;
			NORLAVIA_PlanetarySystem ps = new NORLAVIA_PlanetarySystem();
			
			List<NORLAVIA_Planet> norlavia_planets = new List<NORLAVIA_Planet>();
			
			for(int j=0;j<planets.Count;j++)
			{
				NORLAVIA_Planet pla = new NORLAVIA_Planet();
				
				List<NORLAVIA_PlanetStage> levels = new List<NORLAVIA_PlanetStage>();
				XmlNodeList stages = planets[j].ChildNodes;
				
				for(int k=0;k<stages.Count;k++)
				{
					NORLAVIA_PlanetStage planetStage = new NORLAVIA_PlanetStage();
					List<NORLAVIA_PlanetStageProperties> stageProps = new List<NORLAVIA_PlanetStageProperties>();
					
					NORLAVIA_PlanetStageProperties stagePropN = new NORLAVIA_PlanetStageProperties();
					NORLAVIA_PlanetStageProperties stagePropH = new NORLAVIA_PlanetStageProperties();
					NORLAVIA_PlanetStageProperties stagePropI = new NORLAVIA_PlanetStageProperties();
					
					XmlNodeList details = stages[k].ChildNodes;
					
					for(int l=0;l<details.Count;l++)
					{
						// A detail holds one value per difficulty in the order Normal, Hard,
						// Extreme, e.g. "100,150,200" gives Normal 100, Hard 150, Extreme 200;
						// values past the third are dropped.
						string[] values = details[l].InnerXml.Split(new char[]{','});
						if(values.Length==1)
						{
							// One single-valued detail is enough to mark the whole stage as
							// single-difficulty, even if other details list three values.
							planetStage.isSingleDifficulty = true;
						}
						
						for (int n = 0; n < values.Length; n++) {
								
							switch (n) {
							case 0:
									AddLevelParameter(DifficultyLevel.name.Normal,details[l].Name,values[n], ref stagePropN);	
									break;
							case 1:
									AddLevelParameter (DifficultyLevel.name.Hard, details [l].Name, values [n], ref stagePropH); 
									break;
							case 2:
									AddLevelParameter (DifficultyLevel.name.Extreme, details [l].Name, values [n], ref stagePropI); 
									break;
							default:
									break;
							}
						}
					}

					// Single-difficulty stages keep only the Normal properties, so Hard and
					// Extreme lookups on them find nothing.
					if (planetStage.isSingleDifficulty)
						stageProps.Add (stagePropN);
					else {
						stageProps.Add (stagePropN);
						stageProps.Add (stagePropH);
						stageProps.Add (stagePropI);
					}

					// Required attributes: a missing one yields a null attribute and a
					// NullReferenceException here.
					planetStage.ID = stages [k].Attributes ["id"].Value;
					planetStage.unlockLevelID = stages [k].Attributes ["reqID"].Value;
					planetStage.planetID = planets [j].Attributes ["id"].Value;
					planetStage.stageName = stages [k].Attributes ["name"].Value;
					planetStage.stageProperties = stageProps;

					if(null != stages[k].Attributes["isTutorial"])
					{
						// Only the value equal to TunBool.True marks a tutorial; without the
						// attribute the field keeps its default.
						planetStage.isTutorial=int.Parse(stages[k].Attributes["isTutorial"].Value)==(int)(Constants.GameConstants.TunBool.True) ? true:false;
					}
					levels.Add (planetStage);
					_PlanetStages.Add(planetStage);
					_PlanetStagesDict.Add(planetStage.ID,planetStage);
					_PlanetarySystemForStageDict.Add(planetStage.ID,ps);
				}
				
				pla.ID = planets [j].Attributes ["id"].Value;
				pla.stages = levels;
				
				bool isUnlocked;
				// Any value other than TunBool.False counts as unlocked; the same holds for
				// captured below.
				if(int.Parse(planets[j].Attributes["isDefaultUnlocked"].Value) == (int)Constants.GameConstants.TunBool.False)
					isUnlocked = false;
				else
					isUnlocked = true;
				
				bool isCaptured;
				if(int.Parse(planets[j].Attributes["isDefaultCaptured"].Value) == (int)Constants.GameConstants.TunBool.False)
					isCaptured = false;
				else
					isCaptured = true;
				
				pla.isDefaultUnlocked = isUnlocked;
				pla.isDefaultCaptured = isCaptured;
				pla.captureDifficultyCode = int.Parse(planets[j].Attributes["captureDifficultyCode"].Value);
				pla.unlockCost = int.Parse(planets[j].Attributes["unlockCost"].Value);
				pla.difficultyText = planets[j].Attributes["difficulty"].Value;
				pla.sequence = int.Parse(planets[j].Attributes["sequence"].Value);
				
				// canScan is optional and defaults to true when absent, while only TunBool.True
				// enables it when present.
				if(null!=planets[j].Attributes["canScan"])
				{
					pla.canScan=int.Parse(planets[j].Attributes["canScan"].Value)==(int)Constants.GameConstants.TunBool.True?true:false;
				}
				else
				{
					pla.canScan = true;
				}
				
				norlavia_planets.Add(pla);
				_Planets.Add(pla);
				// Yielding per planet spreads the parse over frames.
				yield return null;
			}

			ps.ID = planetSystems[i].Attributes["id"].Value;
			ps.Sun = planetSystems[i].Attributes["sun"].Value;
			ps.SpaceScene = planetSystems[i].Attributes["space_scene"].Value;
			ps.planets = norlavia_planets;
			ps.XPLevelRequired = System.Convert.ToInt32 (planetSystems[i].Attributes["xplevelreq"].Value);
			
			// isPremium is optional and defaults to false; any value other than TunBool.False sets
			// it.
			bool isPremium = false;
			if(null!=planetSystems[i].Attributes["isPremium"])
			{
				if(int.Parse(planetSystems[i].Attributes["isPremium"].Value) == (int)Constants.GameConstants.TunBool.False)
					isPremium = false;
				else
					isPremium = true;
			}
			ps.isPremium = isPremium;
			
			_PlanetarySystems.Add(ps);
			
			// Listeners get each system as soon as it is complete, before later systems are
			// parsed.
			if(null!=planetarySystemLoaded)
				planetarySystemLoaded(ps);

			yield return null;
		}
		
		InitComplete();
	}
	
	/// <summary>
	/// Sets the difficulty tag, then stores one named parameter on the given properties; unknown
	/// parameter names are ignored, and numeric fields throw on text int.Parse or float.Parse
	/// cannot read.
	/// </summary>
	private void AddLevelParameter(DifficultyLevel.name diffLevel, string paramName, string value, ref NORLAVIA_PlanetStageProperties levelProp)
	{
		
		levelProp.difficulty = diffLevel;
		
		switch(paramName)
		{
		case "Crystals":
			levelProp.Crystals = int.Parse(value);
			break;
		case "Power":
			levelProp.Power = int.Parse(value);
			break;
		case "StartingCrystals":
			levelProp.startingCrystals = int.Parse(value);
			break;
		case "StartingPower":
			levelProp.startingPower = int.Parse(value);
			break;
		case "InitialWaitTime":
			levelProp.initialWaitTime = int.Parse(value);
			break;
		
		case "LevelPrefab":
			levelProp.stagePrefabName = value;
			break;
		
		case "ConstantEnemyCount":

			// A constant count also switches the stage to fixed enemy count mode.
			levelProp.isFixedEnemyCount = true;
			levelProp.fixedEC = int.Parse(value);
			break;
		
		case "EnemyCountFactorA":
			
			levelProp.EnemyCountFactorA = float.Parse(value);
			break;
		
		case "EnemyCountFactorB":
			levelProp.EnemyCountFactorB = float.Parse(value);
			break;
		
		case "EnemyLevelFactorA":
			levelProp.EnemyLevelFactorA = float.Parse(value);
			break;
			
		case "EnemyLevelFactorB":
			levelProp.EnemyLevelFactorB = float.Parse(value);
			break;

		case "EnemyBatchID":
			levelProp.EnemyBatchID = value;
			break;
		
		case "MaxSpawnCycles":
			levelProp.MaxSpawnCycles = int.Parse(value); 
			break;
			
		case "WeaponCount":
			levelProp.MaxWeapons = int.Parse(value);
			break;
		
		case "Objective":
			
			 // Objective values are "key|count"; any other number of parts is skipped, and a
			 // repeated key throws on Add.
			 string[] split = value.Split(new char[] {'|'});
			if(split.Length == 2 )
				levelProp.objectivesDict.Add(split[0],int.Parse(split[1]));
			break;
			
		case "MotherShipID":
			levelProp.motherShipID = value;
			break;
		case "IsPreAssignWeapons":
			// The flag is only ever set true here, never cleared.
			if(int.Parse(value) == (int)Constants.GameConstants.TunBool.True)
			{
				levelProp.isPreAssignWeapons = true;
			}
			break;
		case "PreAssignWeaponNames":
			 
			string[] weaponSplit = value.Split(new char[] {'|'});
			// Each occurrence replaces any earlier list with the '|'-separated names.
			levelProp.preAssignedWeaponsList = new List<string>();
			for(int i=0;i<weaponSplit.Length;i++)
			{
				levelProp.preAssignedWeaponsList.Add(weaponSplit[i]);
			}
			break;
		
		case "MWFU":
			levelProp.MWFU = int.Parse(value) == (int)Constants.GameConstants.TunBool.True?true:false;
			break;
		
		case "MeteorStrike":
			levelProp.isMeteorStrikeAvailable = int.Parse(value) == (int)Constants.GameConstants.TunBool.True?true:false;
			break;

		default:
			break;
		}
	}
	
	/// <summary>
	/// Find a planet with it's ID
	/// </summary>
	/// <returns>The <see cref="NORLAVIA_Planet"/>.</returns>
	/// <param name="planetID">Planet I.</param>
	public NORLAVIA_Planet GetPlanet(string planetID)
	{
		return _Planets.Find(p => p.ID==planetID);
	}

	public NORLAVIA_Planet GetCurrentSelectedPlanet()
	{
		return GetPlanet(MyUniverse.PlanetTagValues[(int)CurrentGame.currentPlanet]);
	}
	
	public NORLAVIA_PlanetStage GetPlanetStage(string planetID,int stageNumber)
	{
		// Throws if the planet ID is unknown or the index is outside its stage list.
		return _Planets.Find(p => p.ID == planetID).stages[stageNumber];
	}
	
	public NORLAVIA_PlanetStage GetPlanetStage(string stageID)
	{
		// Throws KeyNotFoundException for an unknown stage ID.
		return _PlanetStagesDict[stageID];
	}
	
	public List<NORLAVIA_PlanetStage> GetStagesForPlanet(string planetID)
	{
		return _Planets.Find(p => p.ID == planetID).stages;
	}
	
	public NORLAVIA_PlanetStage GetNextStage(string lastFinishedStageID)
	{
		return GetNextStageOfPlanet(GetPlanetIDForStage(lastFinishedStageID),lastFinishedStageID);
	}
	
	public NORLAVIA_PlanetStage GetNextStageOfPlanet(string planetID,string lastFinishedStageID)
	{
		NORLAVIA_Planet planet = GetPlanet(planetID);
		
		int stagesCount = planet.stages.Count;
		// An unknown stage ID gives -1, so the search below starts from the first stage.
		int lastFinishedStageIndex = planet.stages.FindIndex(p => p.ID.Equals(lastFinishedStageID));
		
		//The whole planet is completed no more unlocks for this planet
		if(lastFinishedStageIndex==(stagesCount-1))
		{
			return null;
		}
		
		// First pass returns the earliest later stage not yet completed on Normal.
		for(int i=lastFinishedStageIndex+1;i<stagesCount;i++)
		{
			NORLAVIA_PlanetStage stage = GetPlanetStage(planetID,i);
			if(!GameDataManager.Instance.GetStageCompletionStatus(stage.ID,planetID,DifficultyLevel.name.Normal))
			{
				return stage;
			}
		}
		
		// Second pass, reached only when every later stage is done on Normal, checks all
		// difficulties in enum order. Example: stages A, B, C, A just finished, B and C done on
		// Normal but B not on Hard, so B is returned.
		List<DifficultyLevel.name> diffLevels = System.Enum.GetValues(typeof(DifficultyLevel.name)).Cast<DifficultyLevel.name>().ToList<DifficultyLevel.name>();
		
		for(int i=lastFinishedStageIndex+1;i<stagesCount;i++)
		{
			NORLAVIA_PlanetStage stage = GetPlanetStage(planetID,i);	
			foreach(DifficultyLevel.name diffLevel in diffLevels)
			{
				if(!GameDataManager.Instance.GetStageCompletionStatus(stage.ID,planetID,diffLevel))
				{
					return stage;
				}
			}
			
		}
		
		return null;
	}
	
	public string GetPlanetIDForStage(string stageID)
	{
		NORLAVIA_PlanetStage stage = GetPlanetStage(stageID);
		return stage.planetID;
	}

	
	public NORLAVIA_PlanetStageProperties GetStageProperties(string stageID,DifficultyLevel.name diffLevel)
	{
		// Returns the type's default when the stage has no properties for that difficulty, as for
		// Hard on a single-difficulty stage.
		return _PlanetStagesDict[stageID].stageProperties.Find(sp => sp.difficulty == diffLevel);
		
	}
	
	public List<NORLAVIA_Planet> GetPlanetsOfSystem(string systemID)
	{
		return _PlanetarySystems.Find(ps => ps.ID == systemID).planets;
	}
	
	public NORLAVIA_PlanetarySystem GetPlanetarySystem(string systemID)
	{
		return _PlanetarySystems.Find(ps => ps.ID == systemID);
	}
	
	/// <summary>
	/// This is bit inappropriate because the sequence of planetary system is only dependant on the first stage it will have (tutorial stages)
	/// All other stages will be dependant for their parent planet
	/// </summary>
	/// <returns>The stage for planetary system.</returns>
	/// <param name="stageID">Stage I.</param>
	public NORLAVIA_PlanetarySystem GetPlanetarySystemForStageID(string stageID)
	{
		// Only stages read from the XML are present; any other ID returns null.
		if(_PlanetarySystemForStageDict.ContainsKey(stageID))
		{
			return _PlanetarySystemForStageDict[stageID];
		}
		else
		{
			//If stage id is not present in above list then it is probably last stage of the last planetary system
			return null;
		}
	}
	
	public List<NORLAVIA_PlanetarySystem> GetAllPlanetarySystems()
	{
		// A copy, so callers can change it without touching the loaded list, unlike the properties
		// below, which expose the live lists.
		return new List<NORLAVIA_PlanetarySystem>(_PlanetarySystems);
	}
	
	public List<NORLAVIA_Planet> Planets{
		get{
			return _Planets;
		}
	}
	
	public List<NORLAVIA_PlanetarySystem> PlanetarySystems{
		get{
			return _PlanetarySystems;
		}
	}
	
	public List<NORLAVIA_PlanetStage> PlanetStages{
		get{
			return _PlanetStages;
		}
	}
	
	public bool AreThereUncapturedPlanetsInPlanetarySystem(string psystemID)
	{
		return false;
	}
	
	public bool AreThereUncapturedPlanetsInPlanetarySystem(NORLAVIA_PlanetarySystem psystem)
	{
		if(null==psystem)
			return false;
		
		List<NORLAVIA_Planet> planets = psystem.planets;	
		bool isUncaptured = false;
		
		for(int i=0;i<planets.Count;i++)
		{
			if(!GameDataManager.Instance.GetPlanetCaptureStatus(planets[i].ID))
			{
				isUncaptured = true;
				break;
			}
		}
		
		return isUncaptured;
	}
	
	public bool AreThereNewStagesAvailableInPlanetarySystem(NORLAVIA_PlanetarySystem psystem)
	{
		if(null==psystem)
			return false;
		
		List<NORLAVIA_Planet> planets = psystem.planets;	
		
		bool isNewStageAvailable = false;
		
		for(int i=0;i<planets.Count;i++)
		{
			List<NORLAVIA_PlanetStage> stages = planets[i].stages;
			
			for(int j=0;j<stages.Count;j++)
			{
				// Checks Normal completion only; the flag is set on the first match, but the loops
				// still run to the end.
				if(!GameDataManager.Instance.GetStageCompletionStatus(stages[j].ID,DifficultyLevel.name.Normal))
				{
					isNewStageAvailable = true;
				}
			}
		}
		
		return isNewStageAvailable;
	}
	
	public int GetPlanetarySystemIndex(string psystemID)
	{
		// An unknown ID makes GetPlanetarySystem return null, which maps to 0 below.
		return GetPlanetarySystemIndex(GetPlanetarySystem(psystemID));
	}
	
	public int GetPlanetarySystemIndex(NORLAVIA_PlanetarySystem psystem)
	{
		// Null gives 0, the first system's index, while a non-null system missing from the list
		// gives -1.
		if(null==psystem)
			return 0;
		return	_PlanetarySystems.FindIndex (p => p==psystem);
	}
}
