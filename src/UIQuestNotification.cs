/*
 * Fills a quest reward notice with the quest name, the reward icon from SpritesManager and the
 * amount with a plus sign, so 50 shows as +50.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuestNotification : MonoBehaviour {

	public Text QuestNameText;
	public Image RewardIcon;
	public Text RewardAmountText;

	public void Initialize(string questName, string rewardID, int rewardAmount){
		QuestNameText.text = questName;
		RewardIcon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor(rewardID);
		RewardAmountText.text = "+" + rewardAmount;
	}
}
