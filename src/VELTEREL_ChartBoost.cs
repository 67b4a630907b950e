/*
 * Wraps the Chartboost SDK for interstitials and rewarded videos, always at the default location.
 * Init calls SplashScreen.UnRegisterSingleton and continues start-up through the callback. While
 * enabled, it forwards the SDK's rewarded-video completion and dismissal as parameterless static
 * events. These events drop the location and the reward amount.
 */
using UnityEngine;

public class VELTEREL_ChartBoost : Singleton<VELTEREL_ChartBoost>, IInitCallBack
{
	public static event System.Action rewardedVideoCompleted;
	public static event System.Action rewardedVideoDismissed;

	public void Init(System.Action callBack)
	{
		SplashScreen.UnRegisterSingleton(gameObject);
		callBack();
	}

	void OnEnable()
	{
		ChartboostSDK.Chartboost.didCompleteRewardedVideo += HandledidCompleteRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo += HandledidDismissRewardedVideo;
	}

	void OnDisable()
	{
		ChartboostSDK.Chartboost.didCompleteRewardedVideo -= HandledidCompleteRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo -= HandledidDismissRewardedVideo;
	}

	public bool IsInterstitialAvailable()
	{
		// Reports whether an interstitial is already cached; CacheInterstitial requests one ahead
		// of ShowInterstitial.
		return ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default);
	}

	public void CacheInterstitial()
	{
		ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
	}

	public void ShowInterstitial()
	{
		ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
	}

	public bool IsRewardVideoAvailable()
	{
		return ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default);
	}

	public void CacheRewardedVideo()
	{
		ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
	}

	public void ShowRewardedVideo()
	{
		ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
	}

	void HandledidCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
	{
		if (rewardedVideoCompleted != null)
		{
			rewardedVideoCompleted();
		}
	}

	void HandledidDismissRewardedVideo(ChartboostSDK.CBLocation location)
	{
		if (rewardedVideoDismissed != null)
		{
			rewardedVideoDismissed();
		}
	}
}
