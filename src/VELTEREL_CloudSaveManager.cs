/*
 * Saves and loads progress through Google Play saved games, always under one snapshot name. On a
 * new-save request from the saved games manager, it serializes the current SaveData with
 * BinaryFormatter into a snapshot. A loaded snapshot is deserialized and overwrites the local save
 * data. Init only calls SplashScreen.UnRegisterSingleton and continues start-up through the
 * callback.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class VELTEREL_CloudSaveManager : Singleton<VELTEREL_CloudSaveManager>, IInitCallBack
{
	private const string SnapshotName = "NorlaviaSave";

	public void Init(System.Action callBack)
	{
		SplashScreen.UnRegisterSingleton(gameObject);
		callBack();
	}

	void OnEnable()
	{
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += HandleNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += HandleGameSaveLoaded;
	}

	void OnDisable()
	{
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= HandleNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= HandleGameSaveLoaded;
	}

	public void OpenCustomCloudSaveUI()
	{
		// Loading starts only after the player confirms, because the loaded data replaces the
		// current progress.
		Singleton<UISystem>.Instance.OpenPopUpConfirm("Load your cloud save? Your current progress will be replaced.", "Cloud Save", isConfirm => {
			if (isConfirm)
			{
				GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(SnapshotName);
			}
		});
	}

	public void OpenCloudSaveUI()
	{
		GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("Cloud Save", 1);
	}

	void HandleNewGameSaveRequest()
	{
		SaveData saveData = Singleton<GameDataManager>.Instance.CreateNewSaveFromCurrent();
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream stream = new MemoryStream();
		bf.Serialize(stream, saveData);
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(SnapshotName, "Norlavia progress", stream.ToArray());
		Singleton<UISystem>.Instance.ShowGenericUINotification("Progress saved to the cloud");
	}

	void HandleGameSaveLoaded(GP_SpanshotLoadResult result)
	{
		if (!result.IsSucceeded)
		{
			Singleton<UISystem>.Instance.ShowGenericUINotification("No cloud save found");
			return;
		}
		BinaryFormatter bf = new BinaryFormatter();
		// BinaryFormatter rebuilds the object from the snapshot bytes; if that object is not a
		// SaveData, the cast throws InvalidCastException.
		SaveData saveData = (SaveData)bf.Deserialize(new MemoryStream(result.bytes));
		Singleton<GameDataManager>.Instance.OverWriteSaveData(saveData);
		Singleton<UISystem>.Instance.ShowGenericUINotification("Cloud save loaded");
	}
}
