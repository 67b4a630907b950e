// Stand-in for Stan's Assets' AndroidNotificationManager: a toast is logged.
using UnityEngine;

public class AndroidNotificationManager : SA.Common.Pattern.Singleton<AndroidNotificationManager>
{
	public void ShowToastNotification(string text, int duration)
	{
		Debug.Log("Toast: " + text);
	}
}
