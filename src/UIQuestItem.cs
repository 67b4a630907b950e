/*
 * Shows a quest's name and description in one entry of the quest list.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestItem : MonoBehaviour {

	public Text QuestNameText;
	public Text QuestDescriptionText;

	public void Initialize(GP_Quest quest){
		QuestNameText.text = quest.Name;
		QuestDescriptionText.text = quest.Description;
	}
}
