// Stand-in for Stan's Assets' GooglePlaySavedGamesManager: snapshots kept locally in PlayerPrefs; the saved-games UI is logged and waits for a caller's pick.
using System;
using UnityEngine;

public class GooglePlaySavedGamesManager : SA.Common.Pattern.Singleton<GooglePlaySavedGamesManager>
{
	public static event Action ActionNewGameSaveRequest;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;

	public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow)
	{
		Debug.Log("Google Play: saved games UI \"" + title + "\"");
	}

	// Stand-in only: the player picks "new save" in the saved-games UI.
	public void PickNewSave()
	{
		ActionNewGameSaveRequest?.Invoke();
	}

	// Stand-in only: the player picks a snapshot in the saved-games UI.
	public void PickSnapshot(string name)
	{
		LoadSpanshotByName(name);
	}

	public void CreateNewSnapshot(string name, string description, byte[] data)
	{
		PlayerPrefs.SetString(SnapshotKey(name), Convert.ToBase64String(data));
		Debug.Log("Google Play: snapshot " + name + " saved (" + description + ")");
	}

	public void LoadSpanshotByName(string name)
	{
		byte[] data = PlayerPrefs.HasKey(SnapshotKey(name)) ? Convert.FromBase64String(PlayerPrefs.GetString(SnapshotKey(name))) : null;
		ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(data));
	}

	static string SnapshotKey(string name)
	{
		return "gplay.snapshot." + name;
	}
}
