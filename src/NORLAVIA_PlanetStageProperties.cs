/*
 * Serializable settings for one stage at one difficulty. They cover resource rates and starting
 * amounts, the initial wait, the prefab, enemy count and level factors, spawn and weapon limits,
 * objectives, the mothership, preassigned weapons and meteor strikes.
 */
using System.Collections.Generic;

[System.Serializable]
public class NORLAVIA_PlanetStageProperties
{
	public DifficultyLevel.name difficulty;
	/// <summary>
	/// ResourceProductionUnit reads Crystals and Power as the amount a module adds per production
	/// cycle.
	/// </summary>
	public int Crystals;
	public int Power;
	public int startingCrystals;
	public int startingPower;
	public int initialWaitTime;
	public string stagePrefabName;
	public bool isFixedEnemyCount;
	public int fixedEC;
	public float EnemyCountFactorA;
	public float EnemyCountFactorB;
	public float EnemyLevelFactorA;
	public float EnemyLevelFactorB;
	public string EnemyBatchID;
	public int MaxSpawnCycles;
	public int MaxWeapons;
	public Dictionary<string, int> objectivesDict = new Dictionary<string, int>();
	public string motherShipID = null;
	public bool isPreAssignWeapons;
	public List<string> preAssignedWeaponsList;
	public bool MWFU;
	public bool isMeteorStrikeAvailable;
}
