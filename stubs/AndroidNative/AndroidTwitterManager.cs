// Stand-in for Stan's Assets' AndroidTwitterManager: signing in succeeds and posts are logged.
using UnityEngine;

public class AndroidTwitterManager : SA.Common.Pattern.Singleton<AndroidTwitterManager>
{
	public bool IsAuthed { get; private set; }

	public void AuthenticateUser()
	{
		IsAuthed = true;
		Debug.Log("Twitter: signed in");
	}

	public void Post(string status)
	{
		Debug.Log("Twitter: posted \"" + status + "\"");
	}
}
