/*
 * Shows a level-up screen with the new level and one pooled reward card per unlock entry. Each
 * card uses the entry's key as its icon ID and its value as the label text. ResetToDefaults
 * returns the cards to the pool and forgets them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelUpMenu : MonoBehaviour, IReset {

	public Text LevelText;
	public GameObject UnlocksContainer;

	List<GameObject> unlockCards = new List<GameObject>();

	public void Initialize(int level, Dictionary<string, string> unlocks){
		LevelText.text = "Level " + level;
		foreach(KeyValuePair<string, string> unlock in unlocks){
			// Cards accumulate across calls until ResetToDefaults runs.
			GameObject card = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardCard");
			card.transform.SetParent(UnlocksContainer.transform);
			card.transform.localScale = Vector3.one;
			card.GetComponent<RewardCard>().Initialize(unlock.Key, unlock.Value);
			unlockCards.Add(card);
		}
	}

	public void ResetToDefaults(){
		for(int i = 0; i < unlockCards.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(unlockCards[i]);
		}
		unlockCards.Clear();
	}
}
