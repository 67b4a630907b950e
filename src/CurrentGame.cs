/*
 * Holds the active session's choices in static fields shared by every caller without an instance;
 * no code here sets or clears them.
 */
using UnityEngine;

public class CurrentGame {

	public static GameManager.GameType currentGameType;

	public static string currentSystemID;
	public static MyUniverse.Planets currentPlanet;
	public static NORLAVIA_PlanetStage currentStage;
	public static NORLAVIA_PlanetStageProperties currentStageProps;
	public static DifficultyLevel.name currentDifficultyChosen;
	public static int psystemSelectPrompt;

}
