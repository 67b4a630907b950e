/*
 * Shows one objective's text with its current and target values; ResetToDefaults blanks all three
 * for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIObjectiveDetail : MonoBehaviour,IReset {

	public Text ObjectiveText;
	public Text currProgText;
	public Text targetText;

	public void Initialize(VELTEREL_ObjectiveTarget objectiveTarget)
	{
		// displayString is a format string whose {0} receives maxVal, so "Kill {0}" with a maxVal
		// of 20 gives "Kill 20".
		ObjectiveText.text = string.Format(objectiveTarget.objective.displayString, objectiveTarget.maxVal);
		currProgText.text = objectiveTarget.currentVal + "";
		targetText.text = objectiveTarget.maxVal+"";
	}

	public void ResetToDefaults()
	{
		ObjectiveText.text = string.Empty;
		currProgText.text = string.Empty;
		targetText.text = string.Empty;
	}
}
