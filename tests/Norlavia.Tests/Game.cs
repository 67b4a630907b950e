using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// Boots the game the way the player does and drives it frame by frame.
public static class Game
{
	public static string DataPath;
	public static readonly List<string> Errors = new List<string>();
	public static readonly List<string> Logs = new List<string>();

	static Game()
	{
		// Every log message is kept, but only exceptions count as errors, so a Debug.LogError
		// alone never fails an Assert.Empty(Game.Errors).
		Application.logMessageReceived += (text, stack, type) =>
		{
			Logs.Add(text);
			if (type == LogType.Exception) Errors.Add(text);
		};
	}

	public static void Boot(bool freshSave = true)
	{
		PlayerLoop.Reset();
		// A test that ends while a level is loading leaves its GameManager in LevelLoader's static list of loading objects.
		((List<GameObject>)typeof(LevelLoader).GetField("loadingObjects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		// The first boot always gets a new folder because DataPath starts null. Later, freshSave:
		// false reuses that folder, so the previous boot's save is read back.
		if (freshSave || DataPath == null) DataPath = Path.Combine(Path.GetTempPath(), "norlavia-test-" + Guid.NewGuid().ToString("N"));
		Errors.Clear();
		Logs.Clear();
		Program.Setup(DataPath);
		if (!PlayerLoop.RunUntil(() => Scene == Constants.GameLevels.Scene_Main_Menu.ToString() && Singleton<LevelLoader>.Instance.isLoadComplete, 60))
			throw new Exception("The game did not reach the main menu: " + string.Join("\n", Errors));
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	public static void Run(float seconds) { PlayerLoop.Run(seconds); }

	public static bool RunUntil(Func<bool> done, float maxSeconds = 30) { return PlayerLoop.RunUntil(done, maxSeconds); }
}
