/*
 * Shows the player's Google Play quests as pooled list items each time the panel is enabled.
 * Enabling clears old items, subscribes to the quests-loaded event and requests quests sorted by
 * soonest expiry. The loading panel is shown only when connected; otherwise a popup asks the
 * player to connect. The callback hides the loading panel and adds one item per accepted, upcoming
 * or open quest, and disabling unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIQuestsLoader : MonoBehaviour{

	public GameObject QuestsContainer;
	public GameObject LoadPanel;

	/// <summary>
	/// Items currently shown; UnLoadQuests returns them to the pool so re-enabling does not
	/// duplicate entries.
	/// </summary>
	List<GameObject> questItems = new List<GameObject>();

	void OnEnable(){

		UnLoadQuests();
		SA.Common.Pattern.Singleton<GooglePlayQuests>.Instance.OnQuestsLoaded += OnQuestsLoaded;
		SA.Common.Pattern.Singleton<GooglePlayQuests>.Instance.LoadQuests(GP_QuestSortOrder.SORT_BY_EXPIRING_SOON_FIRST);

		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			ShowLoading();
		} else {
			Singleton<UISystem>.Instance.OpenPopUpInfo("Connect to Google Play and try again");
		}

	}

	void OnDisable(){
		SA.Common.Pattern.Singleton<GooglePlayQuests>.Instance.OnQuestsLoaded -= OnQuestsLoaded;
		HideLoading();
	}

	void OnQuestsLoaded(GooglePlayResult result) {

		HideLoading();

		List<GP_Quest> quests = SA.Common.Pattern.Singleton<GooglePlayQuests>.Instance.GetQuests();
		Debug.Log("Quests loaded: " + quests.Count);

		for(int i = 0; i < quests.Count; i++){
			// Quests in any other state get no item.
			if(quests[i].state == GP_QuestState.STATE_ACCEPTED ||
				quests[i].state == GP_QuestState.STATE_UPCOMING ||
				quests[i].state == GP_QuestState.STATE_OPEN){
				GameObject go = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIQuestItem");
				go.GetComponent<UIQuestItem>().Initialize(quests[i]);
				go.transform.SetParent(QuestsContainer.transform);
				// SetParent keeps world scale by default, so scale is reset to keep the item at
				// its prefab size.
				go.transform.localScale = Vector3.one;
				questItems.Add(go);
			}
		}
	}

	void UnLoadQuests(){
		for(int i = 0; i < questItems.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(questItems[i]);
		}
		questItems.Clear();
	}

	void ShowLoading(){
		LoadPanel.SetActive(true);
	}

	void HideLoading(){
		LoadPanel.SetActive(false);
	}

}
