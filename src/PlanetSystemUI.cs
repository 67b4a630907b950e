/*
 * Runs the planetary system's HUD canvas, building the scene for a loaded system and fading or
 * hiding the canvas as the camera moves. CamMoveTouch handlers fade the CanvasGroup out, restore
 * it, or stop it catching touches. The fullscreen toggle does the same by hand and swaps its icon.
 * Every fade goes through LeanTween calling ChangeUIAlpha, so the CanvasGroup cached in Awake must
 * exist on this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PlanetSystemUI : MonoBehaviour
{
    public Image FullscreenButtonImage;
    public GameObject touchControlCanvas;
    public Text PlanetarySystemText;
    Sprite defaultFullscreenIcon;
    /// <summary>
    /// Static copies skip the planetary-system-loaded event and so never build a scene.
    /// </summary>
    public bool isStaticUI;
    CanvasGroup canvasGroup;
    #region References
    GameObject sun;
    GameObject spaceScene;
    #endregion
    #region Resource References
    Sprite BackIcon;
    #endregion

    #region Event Handlers
    void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (FullscreenButtonImage != null) { defaultFullscreenIcon = FullscreenButtonImage.sprite; }

        //Resource References
        BackIcon = Singleton<SpritesManager>.Instance.GetUIIconFor("arrow_back");
    }
    private void OnEnable()
    {
        CamMoveTouch.camMoving += HandlecamMoving;
        CamMoveTouch.camBack += HandlecamBack;
        CamMoveTouch.planetSelected += HandleplanetSelected;
        if (!isStaticUI)
        {
            GameManager.planetarySystemLoaded += HandleplanetarySystemLoaded;
        }
    }
    private void OnDisable()
    {
        CamMoveTouch.camMoving -= HandlecamMoving;
        CamMoveTouch.camBack -= HandlecamBack;
        CamMoveTouch.planetSelected -= HandleplanetSelected;
        if (!isStaticUI)
        {
            GameManager.planetarySystemLoaded -= HandleplanetarySystemLoaded;
        }
    }
    #endregion
    /// <summary>
    /// Pulls the sun, each planet and the space backdrop from the pool by the ids in the system's
    /// data. It detaches them from any parent, centers sun and backdrop on the world origin and
    /// labels the HUD with the system id.
    /// </summary>
    private void HandleplanetarySystemLoaded(string systemID)
    {
        //Load the objects to be placed in the planetary system
        NORLAVIA_PlanetarySystem pd = Singleton<PlanetSystemDetails>.Instance.GetPlanetarySystem(systemID);

        //Load sun
        sun = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.Sun ,pd.Sun);
        sun.transform.parent = null;
        sun.transform.position = new Vector3(0, 0, 0);

        //Load the planets
        List<NORLAVIA_Planet> planets = Singleton<PlanetSystemDetails>.Instance.GetPlanetsOfSystem(systemID);
        // One starting angle per planet, matched by index.
        List<int> initalPlanetPosAngles = GetPlanetInitialPositionAngles(planets.Count);
        for (int i = 0; i < planets.Count; i++)
        {
            GameObject planet = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.Planet, planets[i].ID);
            planet.transform.parent = null;

            // Each planet is configured through ObjectData with its starting angle and planet
            // data, under the keys initialPosAngle and planetClass.
            Dictionary<string, object> planetDetails = new Dictionary<string, object>();
            planetDetails.Add("initialPosAngle", initalPlanetPosAngles[i]);
            planetDetails.Add("planetClass", planets[i]);
            planet.GetComponent<ObjectData>().Initialize(planetDetails);
        }

        //Load the environment
        spaceScene = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.SpaceScene, pd.SpaceScene);
        spaceScene.transform.parent = null;
        spaceScene.transform.position = new Vector3(0, 0, 0);

        PlanetarySystemText.text = systemID;
    }

    #region Event Handling
    /// <summary>
    /// Activated whenever the camera selects a planet
    /// </summary>
    void HandleplanetSelected()
    {
        // Only stops the canvas taking touches; alpha is left unchanged.
        canvasGroup.blocksRaycasts = false;
    }
    /// <summary>
    /// Activated when the camera is going back
    /// </summary>
    void HandlecamBack()
    {
        // Skips the fade when already fully visible; otherwise cancels any running fade so two
        // tweens don't fight over alpha, then fades in over half a second.
        if (canvasGroup.alpha != 1)
        {
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, ChangeUIAlpha, canvasGroup.alpha, 1, 0.5f);
            canvasGroup.blocksRaycasts = true;
        }
    }
    /// <summary>
    /// Activated when the camera is moving
    /// </summary>
    void HandlecamMoving()
    {
        // Cancels any running fade and fades out in 0.2 seconds, faster than the return.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, ChangeUIAlpha, canvasGroup.alpha, 0, 0.2f);
        canvasGroup.blocksRaycasts = false;
    }
    #endregion

    #region Private Helpers
    /// <summary>
    /// Method to randomly generate the initial position angles of the planets
    /// </summary>
    private List<int> GetPlanetInitialPositionAngles(int planetCount)
    {
        // The first angle is the random start plus one gap, and integer Random.Range excludes 140,
        // so gaps are 80 to 139 degrees. Angles keep growing past 360: from 300 with gaps 100 and
        // 90 the list is 400, 490.
        int lastAngle = Random.Range(0, 360);
        int currentAngle = 0;
        List<int> angles = new List<int>();
        for (int i = 0; i < planetCount; i++)
        {
            currentAngle = lastAngle + Random.Range(80, 140);
            lastAngle = currentAngle;
            angles.Add(currentAngle);
        }
        return angles;
    }
    #endregion

    #region Button Events
    /// <summary>
    /// UI Button Event
    /// </summary>
    public void BackButton()
    {
        SceneManager.LoadScene(0);
    }
    /// <summary>
    /// UI Button Event: Hooked up in inspector
    /// </summary>
    public void FullscreenView(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // These fades do not cancel a running tween first.
            canvasGroup.blocksRaycasts = false;
            LeanTween.value(gameObject, ChangeUIAlpha, canvasGroup.alpha, 0, 0.5f).setEase(LeanTweenType.linear);
        }
        else
        {
            canvasGroup.blocksRaycasts = true;
            LeanTween.value(gameObject, ChangeUIAlpha, canvasGroup.alpha, 1, 0.5f).setEase(LeanTweenType.linear);
        }
    }
    /// <summary>
    /// UI Handler that is triggered when the toggle is hit
    /// </summary>
    public void ChangeFullscreenButtonSprite(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // While on, the button shows the back arrow loaded in Awake and the touch controls are
            // visible; off restores the icon captured in Awake.
            FullscreenButtonImage.sprite =BackIcon;
            touchControlCanvas.SetActive(true);
        }
        else
        {
            FullscreenButtonImage.sprite = defaultFullscreenIcon;
            touchControlCanvas.SetActive(false);
        }
    }
    #endregion

    #region Animation Handlers
    /// <summary>
    /// Method that is hooked into the alpha value.
    /// </summary>
    void ChangeUIAlpha(float alpha)
    {
        canvasGroup.alpha = alpha;
    }
    #endregion
}
