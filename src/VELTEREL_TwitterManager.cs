using UnityEngine;

public class VELTEREL_TwitterManager : Singleton<VELTEREL_TwitterManager>, IInitCallBack
{
	public void Init(System.Action callBack)
	{
		SplashScreen.UnRegisterSingleton(gameObject);
		callBack();
	}

	public void Connect()
	{
		AndroidTwitterManager.Instance.AuthenticateUser();
	}

	public void PostTweet(string message)
	{
		if (!AndroidTwitterManager.Instance.IsAuthed)
		{
			Connect();
		}
		AndroidTwitterManager.Instance.Post(message);
	}
}
