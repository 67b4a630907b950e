// Stand-in for Stan's Assets' AndroidTwitterManager: signing in succeeds a frame later, and posts of a signed-in user are logged.
using System.Collections;
using UnityEngine;

public class AndroidTwitterManager : SA.Common.Pattern.Singleton<AndroidTwitterManager>
{
	public bool IsAuthed { get; private set; }

	public void AuthenticateUser()
	{
		StartCoroutine(SignIn());
	}

	IEnumerator SignIn()
	{
		yield return null;
		IsAuthed = true;
		Debug.Log("Twitter: signed in");
	}

	public void Post(string status)
	{
		Debug.Log(IsAuthed ? "Twitter: posted \"" + status + "\"" : "Twitter: not signed in");
	}
}
