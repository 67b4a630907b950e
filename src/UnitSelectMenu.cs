/*
 * Runs the pre-level unit picking screen: Initialize shows stage or survival info and fills a
 * scrolling list with one pooled item per unit. Item selections and returns, reported through
 * static events, count the static unitsAvailableToSelect down or up. When it reaches zero,
 * unitSelectComplete tells every item to stop accepting picks and the start button is enabled; any
 * return disables it again. LetTheGameBegin and CloseMenuAndExitLevel hand the menu back to the
 * pool, and ResetToDefaults returns the spawned items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UnitSelectMenu : MonoBehaviour, IReset
{
	public Text UnitsAvailableCount;
	public Button GameStartButton;
	public Animator GameStartButtonAnimator;
	public GameObject ScrollItems;
	public ScrollRect scrollRectComp;

	public Text StageName;
	public Text CrystalsText;
	public Text PowerText;

	List<GameObject> unitItemsList = new List<GameObject>();
	/// <summary>
	/// Static, so the value is shared by every instance; it is the number of picks still owed, set
	/// by Initialize and moved by one per selection or return.
	/// </summary>
	public static int unitsAvailableToSelect;
	public static event Action<GameObject> unitSelectComplete;//Invoked after player selects all the units he had to
	public static event Action resetItemDescription;
	public delegate void UnitSelectComplete();

	void OnEnable ()
	{
		UnitSelectMenuItem.unitSelected += HandleunitSelected;
		LevelUI.returnSelectedUnit += HandlereturnSelectedUnit;
	}

	void OnDisable ()
	{
		UnitSelectMenuItem.unitSelected -= HandleunitSelected;
		LevelUI.returnSelectedUnit -= HandlereturnSelectedUnit;
	}

	void HandlereturnSelectedUnit (string unitMenuName)
	{
		// A returned unit reopens a slot, so the menu is no longer complete and starting stays
		// blocked until the count reaches zero again.
		unitsAvailableToSelect++;
		UnitsAvailableCount.text = unitsAvailableToSelect.ToString() + " Remaining";
		DisableGameStartButton();
	}

	void HandleunitSelected (GameObject unit, Action<GameObject> callback)
	{
		unitsAvailableToSelect--;
		UnitsAvailableCount.text = unitsAvailableToSelect.ToString() + " Remaining";

		// Only the step to exactly zero completes selection; for example, opening with 3 and
		// picking three units gives 2, 1, 0, then the label reads "Defend!" and the start button
		// turns on.
		if(unitsAvailableToSelect == 0)
		{
			unitSelectComplete(GameStartButton.gameObject);
			UnitsAvailableCount.text = "Defend!";
			EnableGameStartButton();
		}
	}

	public void OpenUnitSelectMenu(int unitsAvailableCount)
	{
		Initialize(unitsAvailableCount);
	}

	void Initialize (int unitsAvailableCount)
	{
		unitsAvailableToSelect = unitsAvailableCount;
		UnitsAvailableCount.text = unitsAvailableToSelect.ToString() + " Remaining";
		// The coroutine builds the items over later frames, so the list is still empty when this
		// method returns.
		StartCoroutine(LoadAllWeapons(UnitDetails.Instance.GetAllUnits()));
		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
		{
			StageName.text = "Planet: "+ CurrentGame.currentStage.planetID + " " + CurrentGame.currentStage.stageName;
			CrystalsText.text = CurrentGame.currentStageProps.Crystals.ToString();
			PowerText.text = CurrentGame.currentStageProps.Power.ToString();
		}
		else
		if(CurrentGame.currentGameType == GameManager.GameType.Survival)
		{
			StageName.text = "Survival: "+ CurrentGame.currentDifficultyChosen.ToString();
			CrystalsText.text = SurvivalModeManager.Instance.PowerCrystalCountPerCycle.ToString();
			PowerText.text = SurvivalModeManager.Instance.PowerCrystalCountPerCycle.ToString();
		}
		DisableGameStartButton();
	}

	
	IEnumerator LoadAllWeapons (List<string> allUnits)
	{
		// Waits 0.6 seconds before spawning, then adds one item per frame.
		yield return new WaitForSeconds(0.6f);
		for(int i=0;i<allUnits.Count; i++)
		{
			GameObject unitItem = GeneralPool.Instance.getItemFromPool(Tags.GameTags.UI, "UnitSelectMenuItem");
			unitItemsList.Add(unitItem);

			unitItem.transform.SetParent(ScrollItems.transform);
			unitItem.transform.localScale = new Vector3(1f,1f,1f);
			UnitSelectMenuItem usmi = unitItem.GetComponent<UnitSelectMenuItem>();
			usmi.Initialize(allUnits[i], UnitSelectMenuItem.ItemType.UnitSelectMenuItem);
			yield return null;
		}
		// Asking the first item for its description makes it the one shown, and 1 scrolls the list
		// to its top.
		unitItemsList[0].GetComponent<UnitSelectMenuItem>().GetDescription();
		scrollRectComp.verticalNormalizedPosition = 1f;
	}

	public void LetTheGameBegin()
	{
		CloseUnitSelectMenu();
		GameManager.Instance.StartLevel();
	}

	void DisableGameStartButton()
	{
		GameStartButton.targetGraphic.color = Color.grey;
		GameStartButton.interactable = false;
		GameStartButtonAnimator.SetTrigger("Disabled");
		GameStartButton.transform.localScale = new Vector3(1f,1f,1f);
	}

	void EnableGameStartButton()
	{
		GameStartButton.targetGraphic.color = new Color(0f, 255f, 0f, 255f);
		GameStartButton.interactable = true;
		GameStartButtonAnimator.SetTrigger("Defend");
	}

	void CloseUnitSelectMenu ()
	{
		GeneralPool.Instance.returnItemToPool(gameObject);
	}

	public void CloseMenuAndExitLevel ()
	{
		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
		{
			CloseUnitSelectMenu();
			LevelLoader.Instance.LoadLevel(Constants.GameLevels.Scene_Planetary_System, true);
		}
		else
		if(CurrentGame.currentGameType == GameManager.GameType.Survival)
		{
			CloseUnitSelectMenu();
			LevelLoader.Instance.LoadLevel(Constants.GameLevels.Scene_SurvivalMode_Select, true);
		}
	}

	public void ResetToDefaults ()
	{
		for(int i=0;i<unitItemsList.Count;i++)
		{
			GeneralPool.Instance.returnItemToPool(unitItemsList[i]);
		}
		unitItemsList.Clear();
		unitsAvailableToSelect = 0;
		if(resetItemDescription != null)
			resetItemDescription();
	}
}
