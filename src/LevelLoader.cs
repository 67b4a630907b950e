/*
 * Switches between scenes named by GameLevels values, covering each asynchronous load with a
 * loading canvas. Init must run first: it builds the canvas and caches the LevelLoading script,
 * which ShowLevelLoading uses without a null check. LoadLevel raises beforeLevelLoad, records the
 * current scene in prevLevel and starts a coroutine that usually stops audio, shows the canvas and
 * begins the load after a short delay. Once Unity reports the new level, afterLevelLoad fires, and
 * the canvas hides only after the static loadingObjects list empties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Constants;
using UnityEngine.SceneManagement;

public class LevelLoader : Singleton<LevelLoader>,IInitCallBack {

	private GameObject levelLoadingScreen;
	private LevelLoading levelLoadingScript;
	public string prevLevel = string.Empty;
	public bool isLoadComplete = false;
	private static System.Action akk;

	public static event System.Action<string> beforeLevelLoad;
	public static event System.Action<string> afterLevelLoad;
	
	/// <summary>
	/// Runs after each scene load; afterLevelLoad fires at once, without waiting for registered
	/// loading objects to finish.
	/// </summary>
	void OnLevelWasLoaded(){
		StartCoroutine(WaitForLoadingObjects());
		if(afterLevelLoad != null){
			afterLevelLoad(SceneManager.GetActiveScene().name);
		}
	}

	public void Init(System.Action callBack){
		// The canvas is parented under this object and kept inactive until a load shows it.
		levelLoadingScreen = Instantiate(Resources.Load<GameObject>("Prefabs/_UI/LoadingCanvas"));
		levelLoadingScreen.transform.SetParent(gameObject.transform);
		levelLoadingScreen.transform.localPosition = Vector3.zero;
		levelLoadingScreen.SetActive(false);
		levelLoadingScript = levelLoadingScreen.GetComponent<LevelLoading>();
		InitComplete ();
		callBack();
	}

	private void InitComplete(){
		SplashScreen.UnRegisterSingleton (gameObject);
	}

	public void LoadLevel(GameLevels levelName, bool showLoading = true){
		if(beforeLevelLoad != null){
			beforeLevelLoad(levelName.ToString());
		}
		prevLevel = SceneManager.GetActiveScene().name;
		// Restores normal time scale before loading, in case the current scene changed it.
		Time.timeScale = 1.0f;

		// Values without a case only raise beforeLevelLoad and update prevLevel; no scene loads.
		switch(levelName)
		{
		case GameLevels.Scene_Planetary_System:
			StartCoroutine(LoadPlanetarySystem());
			break;
			
		case GameLevels.Scene_Main_Level:
			StartCoroutine(LoadMainGameLevel());
			break;

		case GameLevels.Scene_Planetary_System_Select:
			StartCoroutine(LoadPlanetarySystemSelect());
			break;

		case GameLevels.Scene_SurvivalMode_Select:
			StartCoroutine(LoadSurvivalModeSelect());
			break;
			
		case GameLevels.Scene_Main_Menu:
			StartCoroutine(LoadMainMenu(showLoading));
			break;
			
		}


	}
	
	/// <summary>
	/// Static and shared by all callers; while it holds any object, the loading canvas stays up.
	/// </summary>
	private static List<GameObject> loadingObjects = new List<GameObject>();
	private IEnumerator WaitForLoadingObjects(){
		while(loadingObjects.Count > 0){
			yield return null;
		}
		HideLoading();
	}


	IEnumerator LoadMainMenu(bool showLoading){
		Singleton<AudioManager>.Instance.StopAllAudio(()=>{});
		if(showLoading)
			ShowLevelLoading();
		StartCoroutine(LoadLevelAsynchronously(GameLevels.Scene_Main_Menu));
		yield return null;
	}

	/// <summary>
	/// Unlike the other loads, this one leaves audio playing.
	/// </summary>
	IEnumerator LoadPlanetarySystemSelect(){
		ShowLevelLoading();
		StartCoroutine(LoadLevelAsynchronously(GameLevels.Scene_Planetary_System_Select));
		yield return null;
	}

	IEnumerator LoadSurvivalModeSelect(){
		Singleton<AudioManager>.Instance.StopAllAudio(()=>{});
		ShowLevelLoading();
		StartCoroutine(LoadLevelAsynchronously(GameLevels.Scene_SurvivalMode_Select));
		yield return null;
	}
	
	IEnumerator LoadMainGameLevel(){
		Singleton<AudioManager>.Instance.StopAllAudio(()=>{});
		ShowLevelLoading();
		StartCoroutine(LoadLevelAsynchronously(GameLevels.Scene_Main_Level));
		yield return null;
	}
	
	IEnumerator LoadPlanetarySystem(){
		Singleton<AudioManager>.Instance.StopAllAudio(()=>{});
		ShowLevelLoading();
		StartCoroutine(LoadLevelAsynchronously(GameLevels.Scene_Planetary_System));
		yield return null;
	}

	public void ShowLevelLoading(){
		// Hands LevelLoading a callback that calls GeneralPool.DisablePoolItems when invoked.
		levelLoadingScript.ShowLoading(()=>{
			GeneralPool.Instance.DisablePoolItems();
		});
	}
	
	 void HideLoading(){
		if(levelLoadingScript!= null)
			levelLoadingScript.HideLoading();
	}
	
	IEnumerator LoadLevelAsynchronously(GameLevels levelName){
		yield return new WaitForSeconds(0.3f);
		// The scene name is the enum value's name, so GameLevels.Scene_Main_Level loads the scene
		// "Scene_Main_Level".
		SceneManager.LoadSceneAsync(levelName.ToString());
		yield return null;
	}
	
	/// <summary>
	/// Duplicate registrations are ignored, so one unregister call removes an object.
	/// </summary>
	public static void  RegisterLoadingObject(GameObject obj){
		if(loadingObjects.Contains(obj) == false)
			loadingObjects.Add(obj);
	}
	
	public static void UnregisterLoadingObject(GameObject obj){
		if(loadingObjects.Contains(obj))
			loadingObjects.Remove(obj);
	}

}
