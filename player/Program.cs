using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// Plays Unity's part of starting the game: where resources and saves live, the build's scene list, scene 0, the frame loop.
public static class Program
{
	public static void Main(string[] args)
	{
		Setup(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".norlavia"));
		PlayerLoop.RunRealTime();
	}

	public static void Setup(string persistentDataPath)
	{
		Resources.root = Path.Combine(AppContext.BaseDirectory, "Resources");
		Application.persistentDataPath = persistentDataPath;
		SceneManager.buildScenes.Clear();
		SceneManager.buildScenes.Add("Scene_Logo");
		SceneManager.buildScenes.Add(Constants.GameLevels.Scene_Splash_Screen.ToString());
		foreach (string scene in Enum.GetNames(typeof(Constants.GameLevels)))
			if (!SceneManager.buildScenes.Contains(scene)) SceneManager.buildScenes.Add(scene);
		SceneManager.LoadScene(0);
	}
}
