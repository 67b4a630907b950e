/*
 * Saved progress for one planet: unlock and capture flags, scanner details and per-stage data.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlanetData
{
	public string planetID;
	public bool isUnlocked;
	public bool isCaptured;
	public List<PlanetScannerDetails> ScannerData = new List<PlanetScannerDetails>();
	public List<PlanetStageData> stages = new List<PlanetStageData>();
}
