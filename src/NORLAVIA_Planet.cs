/*
 * Serializable description of a planet: its stages, default unlock and capture state, capture
 * difficulty code, unlock cost, order and whether it can be scanned (true by default).
 */
using System.Collections.Generic;

[System.Serializable]
public class NORLAVIA_Planet
{
	public string ID;
	public List<NORLAVIA_PlanetStage> stages;
	public bool isDefaultUnlocked;
	public bool isDefaultCaptured;
	public int captureDifficultyCode;
	public int unlockCost;
	public string difficultyText;
	public int sequence;
	public bool canScan = true;
}
