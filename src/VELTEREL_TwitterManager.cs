/*
 * Posts to Twitter through AndroidTwitterManager, starting sign-in first when the user is not
 * authenticated.
 */
using UnityEngine;
using System.Collections;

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
		// When the user is already signed in, the coroutine posts at once, before StartCoroutine
		// returns.
		StartCoroutine(PostWhenAuthed(message));
	}

	// Signing in finishes later: the tweet waits for it
	IEnumerator PostWhenAuthed(string message)
	{
		while (!AndroidTwitterManager.Instance.IsAuthed)
		{
			yield return null;
		}
		AndroidTwitterManager.Instance.Post(message);
	}
}
