// Stand-in for Stan's Assets' GooglePlayManager: achievement calls are logged and answered as succeeded, native UIs are logged; only the members Norlavia calls.
using System;
using UnityEngine;

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
	public static event Action<GP_AchievementResult> ActionAchievementUpdated;

	public void UnlockAchievementById(string achievementId)
	{
		Debug.Log("Google Play: achievement " + achievementId + " unlocked");
		ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievementId));
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
		Debug.Log("Google Play: achievement " + achievementId + " incremented by " + numsteps);
		ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievementId));
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("Google Play: achievements UI");
	}

	public void ShowLeaderBoardsUI()
	{
		Debug.Log("Google Play: leaderboards UI");
	}

	public void ResetAllAchievements()
	{
		Debug.Log("Google Play: all achievements reset");
	}
}
