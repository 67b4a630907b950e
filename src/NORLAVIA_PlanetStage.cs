/*
 * Serializable description of one planet stage, with properties per difficulty and flags for
 * single-difficulty and tutorial stages.
 */
using System.Collections.Generic;

[System.Serializable]
public class NORLAVIA_PlanetStage
{
	public string ID;
	public string unlockLevelID;
	public string planetID;
	public string stageName;
	public List<NORLAVIA_PlanetStageProperties> stageProperties;
	public bool isSingleDifficulty;
	public bool isTutorial;
}
