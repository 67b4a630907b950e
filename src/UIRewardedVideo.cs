/*
 * Offers a coin reward for watching a rewarded video ad and grants it when the ad completes.
 * Initialize sets the amount and text and shows Cancel and Confirm. ShowRewardedVideo subscribes
 * to the completion and dismissal events before showing the ad. On completion the buttons switch
 * to OK, a pooled reward card is added, and coins plus a notification are given. Every handler
 * unsubscribes and clears isLoading, while the not-found event stays subscribed the whole time the
 * object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRewardedVideo : MonoBehaviour, IReset {

	public Text InfoText;
	public GameObject BonusRewardSpace;

	public GameObject CancelButton;
	public GameObject ConfirmButton;
	public GameObject OKButton;

	string infoTAG = "<color=yellow>Bonus:</color> Watch a short video and earn extra ";
	string rewardTAG = " coins?";
	string noAdsFound = "No ads found!\nCheck again later";

	int rewardAmount;
	/// <summary>
	/// Card taken from the pool on completion; ResetToDefaults hands it back.
	/// </summary>
	GameObject rewardCardRef;
	/// <summary>
	/// Blocks repeated taps from starting a second request while one is pending.
	/// </summary>
	bool isLoading;

	void OnEnable(){
		VELTEREL_AdManager.rewardedVideoNotFound += HandlerewardedVideoNotFound;
	}

	void OnDisable(){
		VELTEREL_AdManager.rewardedVideoNotFound -= HandlerewardedVideoNotFound;
	}

	public void Initialize(int reward){
		InitButtons();
		rewardAmount = reward;
		InfoText.text = infoTAG + rewardAmount + rewardTAG;
	}

	public void Initialize(string message, int reward){
		InitButtons();
		rewardAmount = reward;
		InfoText.text = message;
	}

	public void ShowRewardedVideo(){
		
		if(!isLoading){
			
			// Set before the availability check; the else branch clears it, or
			// UnregisterAllListeners does once an ad event ends the request.
			isLoading = true;
			
			if(Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable()){
				// Registered before showing so events raised while the ad plays reach the
				// handlers.
				RegisterListeners();
				Singleton<VELTEREL_AdManager>.Instance.ShowRewardedVideo();
			}else{
				isLoading = false;
				Singleton<UISystem>.Instance.OpenPopUpInfo("No video to watch right now, try again later!");
			}
		}
	}

	void InitButtons(){
		CancelButton.SetActive(true);
		ConfirmButton.SetActive(true);
		OKButton.SetActive(false);
	}

	void HideActionButtons(){
		CancelButton.SetActive(false);
		ConfirmButton.SetActive(false);
		OKButton.SetActive(true);
	}

	void HandlerewardedVideoNotFound() {
		UnregisterAllListeners();
		Singleton<UISystem>.Instance.OpenPopUpInfo(noAdsFound);
	}
	
	void HandlerewardedVideoDismissed() {
		UnregisterAllListeners();
	}
	
	void HandlerewardedVideoCompleted() {
		
		HideActionButtons();
		UnregisterAllListeners();
		
		GameObject go = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardCard");
        go.GetComponent<RewardCard>().Initialize(Soomla.Store.norlavia.StoreAssets.COINS_ITEM_ID, rewardAmount.ToString());
		go.transform.SetParent(BonusRewardSpace.transform);
		go.transform.localScale = Vector3.one;
		
		rewardCardRef = go;
		
		Singleton<ResourceManager>.Instance.AddResource(ResourceManager.ResourceType.Coin, rewardAmount);				
		Singleton<UISystem>.Instance.ShowGenericUINotification("+ " + rewardAmount, "coins_gold", UISystem.NotificationLocation.Top);
	}

	void RegisterListeners() {
		VELTEREL_AdManager.rewardedVideoCompleted +=HandlerewardedVideoCompleted;
		VELTEREL_AdManager.rewardedVideoDismissed += HandlerewardedVideoDismissed;
	}

	void UnregisterAllListeners() {
		// Clearing the flag here means any path that ends a request (not found, dismissed,
		// completed, close or reset) allows a new one.
		isLoading = false;
		VELTEREL_AdManager.rewardedVideoCompleted -=HandlerewardedVideoCompleted;
		VELTEREL_AdManager.rewardedVideoDismissed -= HandlerewardedVideoDismissed;
	}

	public void CloseMenu(){
		UnregisterAllListeners();
		// The panel returns itself to the pool rather than being destroyed.
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	public void ResetToDefaults(){
		
		if(rewardCardRef != null){
			Singleton<GeneralPool>.Instance.returnItemToPool(rewardCardRef);
		}

		rewardCardRef = null;
		UnregisterAllListeners();
		rewardAmount = 0;
		// Only the prefix is restored; the amount and suffix come back on the next Initialize.
		InfoText.text = infoTAG;
		isLoading = false;
	}
}
