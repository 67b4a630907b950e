/*
 * Runs the loading splash. Other objects add themselves to a static list and remove themselves
 * when done, and each removal advances the loading bar. LoadGame fades out the logo, then the fade
 * overlay, and starts the ordered initialization. It then waits frame by frame until the list is
 * empty before loading the main menu. LoadScriptsInOrder initializes the IInitCallBack components
 * under SingletonsParent one at a time and raises gameDataLoaded at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SplashScreen : MonoBehaviour
{
    public delegate void SplashScreenEvent();
    public static event SplashScreenEvent gameDataLoaded;

    public CanvasGroup logoCG;
    public CanvasGroup fadeCG;

    public Slider LoadingBarSlider;
    public GameObject SingletonsParent;

    /// <summary>
    /// Set in Awake, and UnRegisterSingleton reads the bar through it, so a splash must exist
    /// before any removal.
    /// </summary>
    private static SplashScreen _instance;

    public Transform[] callByOrderGameObjects;

    static List<GameObject> singletonList = new List<GameObject>();

    void Awake()
    {
        _instance = this;
        LoadingBarSlider.value = 0;
        Application.backgroundLoadingPriority = ThreadPriority.Low;
    }

    public static void RegisterSingleton(GameObject go)
    {
        singletonList.Add(go);
    }

    public static void UnRegisterSingleton(GameObject go)
    {
        // Progress is computed before the removal. With maxValue 4 and four entries, the first
        // call sets 4 - 4 + 1 = 1 and the fourth sets 4.
        _instance.LoadingBarSlider.value = (_instance.LoadingBarSlider.maxValue - singletonList.Count) + 1;
        if (singletonList.Contains(go))
        {
            singletonList.Remove(go);
        }
    }

    void Start()
    {
        LoadPlanetSplash();
        StartCoroutine(LoadGame());
    }

    void LoadPlanetSplash()
    {
        GameObject pl = (GameObject)Instantiate(Resources.Load("Prefabs/_Other/PlanetSplash"));

        if (pl != null)
        {
            pl.GetComponent<UIPlanetSplash>().Initialize();
        }
    }

    IEnumerator LoadGame()
    {
        yield return new WaitForSeconds(0.5f);

        // The overlay fade starts only when the 0.5 s logo fade completes, and the one-second wait
        // below covers both fades.
        LeanTween.value(gameObject, (float val) =>
        {
            logoCG.alpha = val;
        }, logoCG.alpha, 0, 0.5f).setOnComplete(() =>
        {
            LeanTween.value(gameObject, (float val) =>
            {
                fadeCG.alpha = val;
            }, fadeCG.alpha, 0, 0.3f);
        });

        yield return new WaitForSeconds(1);

        StartCoroutine(LoadScriptsInOrder());

        LoadingBarSlider.minValue = 0;
        LoadingBarSlider.maxValue = singletonList.Count;

        while (singletonList.Count > 0)
        {
            yield return 0;
        }

        Singleton<LevelLoader>.Instance.LoadLevel(Constants.GameLevels.Scene_Main_Menu);
    }

    IEnumerator LoadScriptsInOrder()
    {
        // The hierarchy order under SingletonsParent, including the parent itself, sets the order
        // of initialization.
        callByOrderGameObjects = SingletonsParent.GetComponentsInChildren<Transform>();

        bool loaded = false;

        for (int i = 0; i < callByOrderGameObjects.Length; i++)
        {
            loaded = false;

            IInitCallBack icb = callByOrderGameObjects[i].GetComponent<IInitCallBack>();

            if (icb != null)
            {
                icb.Init(() =>
                {
                    loaded = true;
                });

                // The next object waits for this one's callback, so one that never calls back
                // stalls the sequence here.
                while (!loaded)
                {
                    yield return 0;
                }
            }

            yield return 0;
        }

		if (gameDataLoaded != null)
		{
			gameDataLoaded();
		}
    }
}
