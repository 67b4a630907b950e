/*
 * Serializable planetary system: its sun, space scene, planets, required XP level and a premium
 * flag.
 */
using System.Collections.Generic;

[System.Serializable]
public class NORLAVIA_PlanetarySystem
{
	public string ID;
	public string Sun;
	public string SpaceScene;
	public List<NORLAVIA_Planet> planets;
	public int XPLevelRequired;
	public bool isPremium;
}
