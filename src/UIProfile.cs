/*
 * Runs the profile menu's stats and quests tabs: enabling it shows stats and fills them a frame
 * later. The quests tab opens through OpenQuestsTab, either called directly or through the
 * openQuestsMenu event while enabled. Stat rows are pooled UIGameStat objects tracked in
 * statItems. Every reload and ResetToDefaults return these rows to GeneralPool before new ones are
 * added, so rows never pile up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIProfile : MonoBehaviour, IReset {

	public static event System.Action questsOpened;

	public GameObject StatsTab;
	public GameObject QuestsTab;
	public GameObject StatsContainer;

	List<GameObject> statItems = new List<GameObject>();

	void OnEnable(){
		GeneralHelperMethods.openQuestsMenu += OpenQuestsTab;
		SelectTab(false);
		StartCoroutine(LoadStatsAfterFrame());
	}

	IEnumerator LoadStatsAfterFrame(){
		yield return null;	// the pool is still handing this menu out
		LoadStats();
	}

	void OnDisable(){
		GeneralHelperMethods.openQuestsMenu -= OpenQuestsTab;
	}

	public void OpenStatsTab(){
		SelectTab(false);
		LoadStats();
	}

	void SelectTab(bool quests){
		QuestsTab.SetActive(quests);
		StatsTab.SetActive(!quests);
	}

	/// <summary>
	/// The XP level row always comes first, followed by the stats marked IsVisible, in list order.
	/// </summary>
	void LoadStats(){
		UnloadStats();
		AddStatItem().Initialize("XP Level", Singleton<ProgressionManager>.Instance.CurrLevel.ToString());
		List<GameStat> stats = Singleton<GameDataManager>.Instance.GetGameStatsList();
		for(int i = 0; i < stats.Count; i++){
			if(stats[i].IsVisible){
				AddStatItem().Initialize(stats[i]);
			}
		}
	}

	public void OpenQuestsTab(){
		SelectTab(true);
		if(questsOpened != null){
			questsOpened();
		}
	}

	UIGameStat AddStatItem(){
		GameObject statItem = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIGameStat");
		statItem.transform.SetParent(StatsContainer.transform);
		// By default SetParent keeps the world scale, which can change the local scale under a
		// scaled parent, so it is set back to one here.
		statItem.transform.localScale = Vector3.one;
		statItems.Add(statItem);
		return statItem.GetComponent<UIGameStat>();
	}

	void UnloadStats(){
		for(int i = 0; i < statItems.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(statItems[i]);
		}
		statItems.Clear();
	}

	public void ResetToDefaults(){
		UnloadStats();
	}
}
