/*
 * While enabled, each tab listens to a shared static event. Opening a tab broadcasts its type, so
 * every enabled tab shows its content only when that type matches its own.
 */
using UnityEngine;

public class StoreUITab : MonoBehaviour {

	public static event System.Action<StoreUI.StoreTabs> tabOpened;

	public StoreUI.StoreTabs tabType;
	public GameObject TabContent;

	void OnEnable(){
		tabOpened += HandletabOpened;
	}

	void OnDisable(){
		tabOpened -= HandletabOpened;
	}

	void HandletabOpened(StoreUI.StoreTabs tab){
		TabContent.SetActive(tab == tabType);
	}

	public void OpenTab(){
		TabContent.SetActive(true);
		if(tabOpened != null){
			tabOpened(tabType);
		}
	}
}
