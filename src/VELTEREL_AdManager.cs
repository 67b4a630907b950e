/*
 * Chooses between Chartboost and Unity Ads for interstitial and rewarded video ads, trying
 * Chartboost first and falling back to Unity Ads. It republishes rewarded video results from
 * either network through its own static events, so callers subscribe in one place. On each scene
 * load it pre-caches Chartboost ads for non-premium players and may show an interstitial on the
 * main menu, at most once per 60 seconds of real time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class VELTEREL_AdManager : Singleton<VELTEREL_AdManager>, IInitCallBack
{
	public string unityAdsID_iOS;
	public string unityAdsID_Android;
    /// <summary>
    /// Real time of the last scheduled main menu ad; it starts at 0, so the first main menu visit
    /// qualifies once 60 seconds have passed since startup.
    /// </summary>
    private float lastShownMainMenuAdAtSeconds;
    #region IInitCallBack implementation

    /// <summary>
    /// Unity Ads is initialized with the Android ID on every platform.
    /// </summary>
    public void Init(System.Action callBack)
    {
        Advertisement.Initialize(unityAdsID_Android);
        RegisterAdListeners();

        InitComplete();

        callBack.Invoke();
    }

   
    void InitComplete()
    {
        SplashScreen.UnRegisterSingleton(gameObject);
    }
    #endregion
    #region Events
    /// <summary>
    /// Raised from either ad network; each raise is null-checked because an event with no
    /// subscribers is null.
    /// </summary>
    public static event System.Action rewardedVideoCompleted;
	public static event System.Action rewardedVideoDismissed;
	public static event System.Action rewardedVideoNotFound;
    #endregion

    void RegisterAdListeners()
	{
		VELTEREL_ChartBoost.rewardedVideoCompleted += HandlerewardedVideoCompleted;
		VELTEREL_ChartBoost.rewardedVideoDismissed += HandlerewardedVideoDismissed;
	}

    void HandlerewardedVideoDismissed()
    {
        if (rewardedVideoDismissed != null)
        {
            rewardedVideoDismissed();
        }
    }

    /// <summary>
    /// After a completed rewarded video, requests new Chartboost ads so the next one is ready.
    /// </summary>
    void HandlerewardedVideoCompleted()
    {
        if (rewardedVideoCompleted != null)
        {
            rewardedVideoCompleted();
        }
        CacheAds();
    }


    /// <summary>
    /// Finished and Skipped map to the completed and dismissed events; a failure only logs, so
    /// subscribers get no event.
    /// </summary>
    void HandleUnityAdsCallback(ShowResult result)
    {
        switch(result)
        {
        case ShowResult.Finished:
                HandlerewardedVideoCompleted();
            break;
        case ShowResult.Skipped:
                HandlerewardedVideoDismissed();
            break;
        case ShowResult.Failed:
            Debug.LogError("The ad failed to be shown.");
            break;

    }
}

    /// <summary>
    /// Caching runs only when the store is initialized and the premium item balance is zero or
    /// less.
    /// </summary>
    void OnLevelWasLoaded()
    {
        // Cache Ads
        if(Singleton<Soomla.Store.norlavia.Store>.Instance.storeInitialized 
            && Soomla.Store.StoreInventory.GetItemBalance(Soomla.Store.norlavia.StoreAssets.GO_PREMIUM_ID) <= 0)
        {
            CacheAds();
        }

        // The ad is not shown on the first arrival at the main menu from the splash screen.
        var currentLevelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (currentLevelName.Equals(Constants.GameLevels.Scene_Main_Menu.ToString())
            && !LevelLoader.Instance.prevLevel.Equals(Constants.GameLevels.Scene_Splash_Screen.ToString())
            && (Time.realtimeSinceStartup - lastShownMainMenuAdAtSeconds > 60f))
        {
            // The timestamp is set when the ad is scheduled, so the 60 second gap applies even if
            // no ad ends up available.
            lastShownMainMenuAdAtSeconds = Time.realtimeSinceStartup;
            // Show Ad after delay
            ShowAd(0.5f);
        }
    }
    /// <summary>
    /// Each Chartboost ad type is requested only if one is not already cached.
    /// </summary>
    void CacheAds()
    {
        if (!VELTEREL_ChartBoost.Instance.IsInterstitialAvailable())
        {
            VELTEREL_ChartBoost.Instance.CacheInterstitial();
        }

        if (!VELTEREL_ChartBoost.Instance.IsRewardVideoAvailable())
        {
            VELTEREL_ChartBoost.Instance.CacheRewardedVideo();
        }
    }
    void ShowAd(float delay)
    {
        StartCoroutine(ShowAdAfter(delay));
    }

    IEnumerator ShowAdAfter(float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowInterstitialAd();
    }
    
    #region Interstitial

    /// <summary>
    /// Players who own the premium item never see interstitials.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if (Soomla.Store.StoreInventory.GetItemBalance(Soomla.Store.norlavia.StoreAssets.GO_PREMIUM_ID) > 0)
            return;
        // Chartboost video Ready?
        if (VELTEREL_ChartBoost.Instance.IsInterstitialAvailable())
        {
            VELTEREL_ChartBoost.Instance.ShowInterstitial();
        }
        //Unity Video Ready?
        else if (Advertisement.IsReady())
        {
            // The Unity Ads path passes no callback, so its result raises none of this class's
            // events.
            Advertisement.Show();
        }
    }
    #endregion

    #region Rewarded Videos
    /// <summary>
    /// Checks the same two sources, in the same order, that ShowRewardedVideo uses.
    /// </summary>
    public bool IsRewardedVideoAvailable()
    {
        //CartBoost video Ready?
        if (VELTEREL_ChartBoost.Instance.IsRewardVideoAvailable())
            return true;

        //Unity Video Ready?
        if (Advertisement.IsReady("rewardedVideoZone"))
            return true;
        return false;
    }

    public void ShowRewardedVideo()
    {
        //CartBoost video Ready?
        if (VELTEREL_ChartBoost.Instance.IsRewardVideoAvailable())
        {
            VELTEREL_ChartBoost.Instance.ShowRewardedVideo();
        }
        //Unity Video Ready?
        else if (Advertisement.IsReady("rewardedVideoZone"))
        {
            // Results are routed through HandleUnityAdsCallback so Unity Ads raises the same
            // events as Chartboost.
            var options = new ShowOptions { resultCallback = HandleUnityAdsCallback };
            Advertisement.Show("rewardedVideoZone", options);
        }

        else
        {
            // Raised when neither network has a rewarded video ready.
            if (rewardedVideoNotFound != null)
            {
                rewardedVideoNotFound();
            }
        }
    }
    #endregion

}
