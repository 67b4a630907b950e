/*
 * Thin wrappers over GooglePlayConnection for signing in and out, plus a status check that reports
 * any state other than connected as not connected.
 */
using UnityEngine;

public class VELTEREL_GPlayServicesManager : Singleton<VELTEREL_GPlayServicesManager>, IInitCallBack
{
	public void Init(System.Action callBack)
	{
		SplashScreen.UnRegisterSingleton(gameObject);
		callBack();
	}

	public void SignInAttempt()
	{
		GooglePlayConnection.Instance.Connect();
	}

	public void DisconnectWithDefaults()
	{
		GooglePlayConnection.Instance.Disconnect();
	}

	public void CheckConStatus()
	{
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			Singleton<UISystem>.Instance.ShowGenericUINotification("Connected to Google Play");
		}
		else
		{
			Singleton<UISystem>.Instance.ShowGenericUINotification("Not connected to Google Play");
		}
	}
}
