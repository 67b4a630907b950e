/*
 * Shows the screen for a won level. One frame after the menu is enabled, it fetches the current
 * level's rewards, grants them, shows a pooled card for each nonzero reward and asks for bonuses.
 * It then marks the level complete and logs the win. Bonus events raise each matching reward by
 * its percentages, give the extra items and list one line per bonus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class LevelWonMenu : MonoBehaviour, IReset {

	public GameObject RewardsContainer;
	public UnityEngine.UI.Text BonusText;

	/// <summary>
	/// Protected so a subclass can supply its own rewards before calling ShowRewards.
	/// </summary>
	protected List<VirtualItemReward> rewards;
	List<GameObject> rewardCards = new List<GameObject>();

	void OnEnable(){
		RewardSystem.rewardBonusEvent += HandlerewardBonusEvent;
		StartCoroutine(GiveRewardsWhenShown());
	}

	// A frame later: the rewards take cards and notifications from the pool, which is still handing out this menu.
	IEnumerator GiveRewardsWhenShown(){
		yield return null;
		GiveRewards();
	}

	void OnDisable(){
		RewardSystem.rewardBonusEvent -= HandlerewardBonusEvent;
	}

	protected virtual void GiveRewards(){
		rewards = Singleton<RewardSystem>.Instance.GetRewardsForCurrentLevel();
		if(rewards != null){
			Singleton<RewardSystem>.Instance.GiveRewardsForCurrentLevel();
			ShowRewards();
		}
		// Runs even when the level has no rewards.
		Singleton<GameDataManager>.Instance.SetCurrentLevelComplete();
		Singleton<GameStatistics>.Instance.LogLevelWonStat(CurrentGame.currentDifficultyChosen);
	}

	void HandlerewardBonusEvent(Dictionary<string, List<RewardBonusContent>> bonuses){
		List<string> bonusLines = new List<string>();
		// Expects rewards to be set already; ShowRewards asks for bonuses only after that.
		for(int i = 0; i < rewards.Count; i++){
			if(bonuses.ContainsKey(rewards[i].AssociatedItemId)){
				int baseAmount = rewards[i].Amount;
				foreach(RewardBonusContent bonus in bonuses[rewards[i].AssociatedItemId]){
					// Each bonus works from the base amount, not the running total: 50 at 20% and
					// then 10% adds 10 and then 5, ending at 65. Integer division truncates, so 7
					// at 10% adds 0.
					int extra = baseAmount * bonus.bonusPercent / 100;
					StoreInventory.GiveItem(rewards[i].AssociatedItemId, extra);
					rewards[i].Amount += extra;
					bonusLines.Add(bonus.bonusMsg + " +" + extra);
				}
			}
		}
		BonusText.text = string.Join("\n", bonusLines.ToArray());
	}

	protected void ShowRewards(){
		Singleton<RewardSystem>.Instance.RetrieveRewardBonuses();
		for(int i = 0; i < rewards.Count; i++){
			// Rewards with no amount get no card.
			if(rewards[i].Amount > 0){
				GameObject card = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardCard");
				card.transform.SetParent(RewardsContainer.transform);
				card.transform.localScale = Vector3.one;
				card.GetComponent<RewardCard>().Initialize(rewards[i]);
				rewardCards.Add(card);
			}
		}
	}

	public void ResetToDefaults(){
		for(int i = 0; i < rewardCards.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(rewardCards[i]);
		}
		rewardCards.Clear();
	}
}
