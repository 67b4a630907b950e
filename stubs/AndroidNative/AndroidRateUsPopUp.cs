// Stand-in for Stan's Assets' AndroidRateUsPopUp: the native dialog is logged and waits until a caller gives the player's answer.
using System;
using UnityEngine;

public class AndroidRateUsPopUp
{
	// Stand-in only: the popup waiting for an answer, so that a caller can answer it.
	public static AndroidRateUsPopUp Last { get; private set; }

	public event Action<AndroidDialogResult> ActionComplete;

	public static AndroidRateUsPopUp Create(string title, string message, string url)
	{
		Debug.Log("Rate-us popup: " + title + ": " + message);
		Last = new AndroidRateUsPopUp();
		return Last;
	}

	// Stand-in only: the player's answer.
	public void Answer(AndroidDialogResult result)
	{
		if (Last == this) Last = null;
		ActionComplete?.Invoke(result);
	}
}

public enum AndroidDialogResult
{
	RATED,
	REMIND,
	DECLINED
}
