// Stand-in for Chartboost (ChartboostSDK): an ad is ready once cached (and the network is reachable); a shown ad is watched to its end on a later frame. Only the members Norlavia calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		// The reward set for the location in the Chartboost dashboard.
		const int DashboardReward = 1;

		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;

		static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
		static readonly HashSet<CBLocation> rewardedVideos = new HashSet<CBLocation>();
		static ChartboostRunner runner;

		public static bool hasInterstitial(CBLocation location)
		{
			return interstitials.Contains(location) && Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void cacheInterstitial(CBLocation location)
		{
			interstitials.Add(location);
		}

		public static void showInterstitial(CBLocation location)
		{
			if (!interstitials.Remove(location)) return;
			Debug.Log("Chartboost: showing an interstitial at " + location);
			didDisplayInterstitial?.Invoke(location);
			// The interstitial closes itself a frame later, while the real ad waits for the player
			// to close it.
			Later(() =>
			{
				didCloseInterstitial?.Invoke(location);
			});
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return rewardedVideos.Contains(location) && Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			rewardedVideos.Add(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!rewardedVideos.Remove(location)) return;
			Debug.Log("Chartboost: showing a rewarded video at " + location);
			didDisplayRewardedVideo?.Invoke(location);
			// No ad plays here. The video counts as watched a frame later with the fixed reward,
			// while the real SDK waits on the player.
			Later(() =>
			{
				didCompleteRewardedVideo?.Invoke(location, DashboardReward);
				didDismissRewardedVideo?.Invoke(location);
				didCloseRewardedVideo?.Invoke(location);
			});
		}

		static void Later(Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("~Chartboost");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<ChartboostRunner>();
			}
			runner.StartCoroutine(NextFrame(action));
		}

		static IEnumerator NextFrame(Action action)
		{
			yield return null;
			action();
		}
	}

	class ChartboostRunner : MonoBehaviour
	{
	}
}
