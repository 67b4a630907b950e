/*
 * Drives the survival setup screen, where the player picks a difficulty, then a planet, then
 * starts. A slot's difficultySelected event records the difficulty, recolours the background and
 * slides the difficulty panel out to the left while the planet panel slides in. The planetSelected
 * event records the planet and reveals the start button. The reset event from GeneralHelperMethods
 * reverses the slide, restores Normal and raises SMReset so the slots hide their highlights.
 * LoadGame copies both choices into CurrentGame and then loads the main level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SurvivalModeSelect : MonoBehaviour {

	public RawImage BG;
	public GameObject Difficulties;
	public GameObject PlanetSelection;
	public CanvasGroup DiffCG;
	public CanvasGroup PSelectCG;
	public Text DifficultyText;
	public GameObject StartButton;

	DifficultyLevel.name currChosenDifficulty;
	MyUniverse.Planets currPlanetChosen;

	/// <summary>
	/// Horizontal local offset that parks a panel off screen: difficulties go to -1280 and planets
	/// to +1280.
	/// </summary>
	float outOfScreenVal = 1280f;

	public static event Action SMReset;

	void OnEnable()
	{
		SurvivalDifficultySlot.difficultySelected += SurvivalDifficultySlot_difficultySelected;
		SM_Planet.planetSelected += SM_Planet_planetSelected;
		GeneralHelperMethods.resetSurvivalModeSelect += ResetModeSelect;
	}
	void OnDisable()
	{
		SurvivalDifficultySlot.difficultySelected -= SurvivalDifficultySlot_difficultySelected;
		SM_Planet.planetSelected -= SM_Planet_planetSelected;
		GeneralHelperMethods.resetSurvivalModeSelect -= ResetModeSelect;
	}

	void SM_Planet_planetSelected (MyUniverse.Planets planet)
	{
		currPlanetChosen = planet;
		StartButton.SetActive (true);
	}

	// Use this for initialization
	void Start () {
		ChangeBGColor (DifficultyLevel.name.Normal);
		// The start button stays hidden until a planet has been chosen.
		StartButton.SetActive (false);
	}

	void SurvivalDifficultySlot_difficultySelected (DifficultyLevel.name diffLevel)
	{
		currChosenDifficulty = diffLevel;
		// TagValues is indexed by the enum's integer value, so its order must match
		// DifficultyLevel.name.
		DifficultyText.text = DifficultyLevel.TagValues [(int)diffLevel];
		ChangeBGColor (diffLevel);
		LoadPlanetSelection ();
	}

	void LoadPlanetSelection()
	{
		// Both canvas groups stay non-interactive during the one-second slide, so no input lands
		// mid-transition; only the completion handler turns them back on.
		LockCGS ();
		LeanTween.moveLocalX (Difficulties, -outOfScreenVal, 1f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.moveLocal (PlanetSelection, Vector3.zero, 1f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() =>{
			UnlockCGS();
			// Planets are loaded only after the panel has finished arriving.
			LoadPlanets();
		});
	}
	void LoadPlanets()
	{
		PlanetSelection.GetComponent<SM_PlanetsLoader> ().LoadPlanets ();
	}
	void LoadDifficulties()
	{
		LockCGS ();
		LeanTween.moveLocal (Difficulties, Vector3.zero, 1f).setEase (LeanTweenType.easeInOutQuad);
		LeanTween.moveLocalX (PlanetSelection, outOfScreenVal, 1f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(UnlockCGS);
	}

	void ChangeBGColor(DifficultyLevel.name diffLevel)
	{
		SurvivalModeParams p = Singleton<SurvivalModeManager>.Instance.GetParamsForDifficulty (diffLevel);

		// Tweens from the current background colour, so a reset during a fade starts from wherever
		// the colour is now; the label gets the same colour on every step.
		LeanTween.value (gameObject, (Color c) => {
			BG.color = c;
			DifficultyText.color = c;
		}, BG.color, p.col, 1f);
	}

	void LockCGS()
	{
		DiffCG.interactable = false;
		PSelectCG.interactable = false;
	}
	void UnlockCGS()
	{
		DiffCG.interactable = true;
		PSelectCG.interactable = true;
	}
	void ResetModeSelect()
	{
		ChangeBGColor (DifficultyLevel.name.Normal);
		LoadDifficulties ();
		currChosenDifficulty = DifficultyLevel.name.Normal;
		DifficultyText.text = "Choose Difficulty";
		StartButton.SetActive (false);
		if (SMReset != null)
			SMReset ();
	}

	public void LoadGame()
	{
		CurrentGame.currentDifficultyChosen = currChosenDifficulty;
		CurrentGame.currentGameType = GameManager.GameType.Survival;
		CurrentGame.currentPlanet = currPlanetChosen;
		Singleton<LevelLoader> .Instance.LoadLevel (Constants.GameLevels.Scene_Main_Level, true);
	}
}
