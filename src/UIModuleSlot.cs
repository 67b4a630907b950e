/*
 * On enable, shows the production value for this slot's module type. In normal games this is the
 * current stage's power or crystal amount; in survival it is the manager's per-cycle count, used
 * for both types.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIModuleSlot : MonoBehaviour {

	public GameObject ProdValueDisplay;
	public Text ProdValueText;

	public ResourceProductionUnit.ProductionUnitType moduleType;


	void OnEnable()
	{
		ShowCurrentStageProductionValues ();
	}

	void ShowCurrentStageProductionValues()
	{
		// The display is activated even when no game type or module type matches, which leaves the
		// text as it was.
		ProdValueDisplay.SetActive (true);
		if (moduleType == ResourceProductionUnit.ProductionUnitType.PowerModule) {
			if(CurrentGame.currentGameType == GameManager.GameType.Normal)
				ProdValueText.text = CurrentGame.currentStageProps.Power + "";
			else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
				ProdValueText.text = Singleton<SurvivalModeManager>.Instance.PowerCrystalCountPerCycle+"";
		}
		else if( moduleType == ResourceProductionUnit.ProductionUnitType.Crystal)
		{
			if(CurrentGame.currentGameType == GameManager.GameType.Normal)
				ProdValueText.text = CurrentGame.currentStageProps.Crystals+"";
			else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
				ProdValueText.text = Singleton<SurvivalModeManager>.Instance.PowerCrystalCountPerCycle+"";
		}
	}
}
