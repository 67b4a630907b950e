/*
 * Shows a reward as an icon looked up by item ID, plus amount text; the reward overload turns its
 * amount into a number string.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardCard : MonoBehaviour {

	public Image Icon;
	public Text AmountText;

	public void Initialize(Soomla.VirtualItemReward reward){
		Initialize(reward.AssociatedItemId, reward.Amount.ToString());
	}

	public void Initialize(string iconID, string amountText){
		Icon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
		AmountText.text = amountText;
	}
}
