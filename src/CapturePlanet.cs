/*
 * Runs a timed tile-matching round that captures the current planet. Initialize sizes the round
 * from a difficulty code, deals shuffled icon pairs onto the tiles and shows the start button, and
 * StartGame begins a one-second countdown. Each uncovered tile reports its icon. Two equal icons
 * count as a pair, while two different icons block uncovering, wait, then cover the tiles again.
 * Matching every pair before time runs out stops the timer, saves the planet as captured, logs
 * statistics and raises planetCaptured. Running out raises timeOut and showAll.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CapturePlanet : MonoBehaviour, IReset {

	public static event System.Action<bool> resetTiles;
	public static event System.Action startGame;
	public static event System.Action pauseGame;
	public static event System.Action resumeGame;
	public static event System.Action tileMatched;
	public static event System.Action showAll;
	public static event System.Action<bool> canUncover;
	public static event System.Action timeOut;
	public static event System.Action planetCaptured;
	public static event System.Action stopGame;
	public static event System.Action capturePlanetOpened;
	public static event System.Action capturePlanetClosed;
	public static event System.Action<GameObject> capturePlanetStartInidcation;

	public List<CapturePlanetTile> Tiles;
	public GameObject StartButton;
	public Text TimerText;

	/// <summary>
	/// There are eight icons, so at most eight distinct pairs can be dealt.
	/// </summary>
	string[] iconIDs = { "Turret", "Rocket Launcher", "Laser Turret", "EMP Cannon", "Laser Emitter", "Fire Cannon", "Sonic Emitter", "Plasma Cannon" };
	float mismatchShowTime = 0.75f;

	MyUniverse.Planets planet;
	int pairCount;
	int matchedPairs;
	int timeLimit;
	int timeLeft;
	bool isPlaying;
	Coroutine timerRoutine;
	List<string> uncoveredIDs = new List<string>();

	void OnEnable(){
		CapturePlanetTile.TileUncovered += HandleTileUncovered;
	}

	void OnDisable(){
		CapturePlanetTile.TileUncovered -= HandleTileUncovered;
	}

	public static void PlanetCaptureEvent(){
		if(planetCaptured != null){
			planetCaptured();
		}
	}

	public void Initialize(int captureDifficultyCode){
		planet = CurrentGame.currentPlanet;
		// Code 0 gives 2 pairs and code 2 gives 6. The upper bound keeps every pair on the board:
		// 10 tiles allow at most 5 pairs.
		pairCount = Mathf.Clamp(2 + 2 * captureDifficultyCode, 2, Tiles.Count / 2);
		// Each code step removes ten seconds: code 0 clamps 70 down to 60, code 3 gives 40, and
		// code 5 or more stays at 20.
		timeLimit = Mathf.Clamp(70 - 10 * captureDifficultyCode, 20, 60);
		timeLeft = timeLimit;
		matchedPairs = 0;
		uncoveredIDs.Clear();
		DealTiles();

		TimerText.text = timeLeft.ToString();
		StartButton.SetActive(true);

		if(capturePlanetOpened != null){
			capturePlanetOpened();
		}
		if(capturePlanetStartInidcation != null){
			capturePlanetStartInidcation(StartButton);
		}
	}

	void DealTiles(){
		List<string> icons = new List<string>();
		for(int i = 0; i < pairCount; i++){
			icons.Add(iconIDs[i]);
			icons.Add(iconIDs[i]);
		}
		icons = VELTEREL_Utilities.ShuffleList(icons);

		for(int i = 0; i < Tiles.Count; i++){
			// Tiles beyond the dealt icons are hidden, so the board shows exactly two tiles per
			// pair.
			Tiles[i].gameObject.SetActive(i < icons.Count);
			if(i < icons.Count){
				Tiles[i].Initialize(icons[i]);
			}
		}
	}

	public void StartGame(){
		StartButton.SetActive(false);
		isPlaying = true;
		if(startGame != null){
			startGame();
		}
		timerRoutine = StartCoroutine(RunTimer());
	}

	IEnumerator RunTimer(){
		// The shown number falls once per second until zero; a capture stops this coroutine before
		// it ends.
		while(timeLeft > 0){
			yield return new WaitForSeconds(1f);
			timeLeft--;
			TimerText.text = timeLeft.ToString();
		}
		isPlaying = false;
		if(timeOut != null){
			timeOut();
		}
		if(showAll != null){
			showAll();
		}
	}

	void HandleTileUncovered(string iconID){
		uncoveredIDs.Add(iconID);
		// The list holds the one or two icons currently face up; a single tile waits for its
		// partner.
		if(uncoveredIDs.Count < 2){
			return;
		}

		if(uncoveredIDs[0] == uncoveredIDs[1]){
			uncoveredIDs.Clear();
			if(tileMatched != null){
				tileMatched();
			}
			matchedPairs++;
			if(matchedPairs == pairCount){
				Captured();
			}
		}else{
			// The list is cleared only after the delay, so the mismatched pair stays face up for
			// mismatchShowTime.
			StartCoroutine(CoverMismatchedTiles());
		}
	}

	IEnumerator CoverMismatchedTiles(){
		if(canUncover != null){
			// Raised with false before the delay and with true after it, so listeners can block
			// uncovering while the mismatched tiles are shown.
			canUncover(false);
		}
		yield return new WaitForSeconds(mismatchShowTime);
		uncoveredIDs.Clear();
		// If time ran out or the round was stopped during the delay, the tiles are neither reset
		// nor reopened.
		if(isPlaying){
			if(resetTiles != null){
				resetTiles(false);
			}
			if(canUncover != null){
				canUncover(true);
			}
		}
	}

	void Captured(){
		isPlaying = false;
		StopCoroutine(timerRoutine);

		Singleton<GameDataManager>.Instance.SetPlanetCaptureStatus(true, MyUniverse.PlanetTagValues[(int)planet]);

		Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.PLANETS_CAPTURED, 1);
		if(planet == MyUniverse.Planets.Nereus){
			Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.CAPTURE_PLANET_NEREUS, 1);
		}
		// Records the seconds taken: with a 60-second limit and 42 seconds left, 18 is offered as
		// a new minimum.
		Singleton<GameStatistics>.Instance.LogMinStat(GameStatistics.BEST_CAPTURE_PLANET_TIME, timeLimit - timeLeft);

		PlanetCaptureEvent();
	}

	public void CloseCapturePlanet(){
		// Stops the timer and any pending cover delay before the object goes back to the pool.
		StopAllCoroutines();
		if(isPlaying){
			isPlaying = false;
			if(stopGame != null){
				stopGame();
			}
		}
		if(capturePlanetClosed != null){
			capturePlanetClosed();
		}
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	public void ResetToDefaults(){
		StopAllCoroutines();
		isPlaying = false;
		uncoveredIDs.Clear();
	}
}
