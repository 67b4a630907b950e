/*
 * Fills the pause menu for the current game mode and handles quitting. In normal games Initialize
 * writes the planet, stage and difficulty, and places one pooled objective detail per objective
 * target in the container. In survival it shows a fixed message and the difficulty. Spawned
 * details are tracked so that ResetToDefaults can return them to the pool; otherwise details from
 * earlier calls remain in the container.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIPauseMenu : MonoBehaviour,IReset {

	public Text StageDetailsText;

	public Text ObjectivesHeader;
	public GameObject ObjectivesContainer;
	List<GameObject> objectivesGO = new List<GameObject>();
	public void Initialize()
	{
		if (CurrentGame.currentGameType == GameManager.GameType.Normal) {
			StageDetailsText.text = CurrentGame.currentPlanet.ToString () + " - " + CurrentGame.currentStage.stageName + " - " + CurrentGame.currentDifficultyChosen.ToString();
			List<VELTEREL_ObjectiveTarget> objectiveTargets = Singleton<VELTEREL_ObjectivesManager>.Instance.GetAllObjectiveTargets();
						
			// With no targets the header is cleared, so an empty list shows no title.
			if(objectiveTargets.Count >0)
				ObjectivesHeader.text = "Objectives";
			else
				ObjectivesHeader.text = string.Empty;

			for (int i=0; i<objectiveTargets.Count; i++)
			{
				GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIObjectiveDetail");
				g.GetComponent<UIObjectiveDetail>().Initialize(objectiveTargets[i]);
				g.transform.SetParent(ObjectivesContainer.transform);
				g.transform.localScale = Vector3.one;
				objectivesGO.Add(g);
			}

		} else if (CurrentGame.currentGameType == GameManager.GameType.Survival) {
			StageDetailsText.text = "Survive as long as you can!";
			ObjectivesHeader.text = "Difficulty : " + CurrentGame.currentDifficultyChosen.ToString();
		}
	}

	public void QuitLevel()
	{
		if (CurrentGame.currentGameType == GameManager.GameType.Normal) {
			/// LOAD main planet system level
			Singleton<LevelLoader> .Instance.LoadLevel (Constants.GameLevels.Scene_Planetary_System, true);
		} else if (CurrentGame.currentGameType == GameManager.GameType.Survival) {
            Time.timeScale = 1;
            Singleton<GameManager>.Instance.LevelFailedEvent();
            // The menu itself is pooled, so quitting survival hands this object back instead of
            // destroying it.
            Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
        }
	}

	public void ResetToDefaults()
	{
		for(int i=0; i <objectivesGO.Count; i++)
		{
			Singleton<GeneralPool>.Instance.returnItemToPool(objectivesGO[i]);
		}
		objectivesGO.Clear();
	}
}
