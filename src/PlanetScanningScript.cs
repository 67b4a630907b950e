/*
 * Drives the planet scan panel, which shows a planet's name, resource density and remaining
 * resources and lets the player place scanners on it. Initialize binds the panel to a Planet and
 * can replay saved scanners. Choosing the scanner unit slot arms placement, and a click on the
 * bound planet then places the held scanner. ResourceScanner events let the panel show the
 * selected scanner's haul, refresh the slider when a scan finishes and block closing while one
 * runs. The static genericTouchEvent tells every scanner to deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class PlanetScanningScript : MonoBehaviour, IReset
{
    private const string tweetString1 = "I just collected ";
    private const string tweetString2 = " Coins from a planet scanner!";

    public Text PlanetNameText;
    public Text DensityText;
    public LayerMask raycastMask;
    public UnityEngine.UI.Slider ResourcesLeftSlider;
    public Image SliderImage;
    /// <summary>
    /// True only between choosing the scanner slot with a unit held and the next placement or
    /// deselection; PlanetClicked does nothing otherwise.
    /// </summary>
    bool allowedToPlace;
    /// <summary>
    /// Set when a placed scanner starts its animated scan and cleared by scannerScanComplete;
    /// CloseScanner refuses to close while it is true.
    /// </summary>
    bool isScanning;
    public GameObject UIScannerDetails;
    public Text ScannerCollectedText;
    private enum ResourceDensity
    {
        Low = 0, Medium = 1, High = 2, Extreme = 3
    }
    GameObject scanner;
    Planet PlanetScript;
    int totalResources;
    public Button TweetButton;
    public delegate void PlanetScanEvent(GameObject obj);
    public static event PlanetScanEvent closingScanUI;
    public static event PlanetScanEvent genericTouchEvent;
    bool isTouchOverUI;
    GameObject currentSelectedScanner;

    private void OnEnable()
    {
        UIUnitSlot.unitSlotSelected += HandleunitSlotSelected;
        UIUnitSlot.unitSlotDeselcted += HandleunitSlotDeselcted;
        ResourceScanner.scannerSelected += HandlescannerSelected;
        ResourceScanner.scannerDeselected += HandlescannerDeselected;
        ResourceScanner.scannerScanComplete += HandlescannerScanComplete;
        Planet.planetSelected += HandleplanetSelected;
    }
    private void HandleplanetSelected(Planet planetScript, PointerEventData touchData)
    {
        // Every panel hears every planet's clicks, so only clicks on the planet passed to
        // Initialize are acted on.
        if (PlanetScript == planetScript)
        {
            PlanetClicked(touchData.pointerCurrentRaycast.worldPosition, planetScript.gameObject);
        }
    }
    private void OnDisable()
    {
        UIUnitSlot.unitSlotSelected -= HandleunitSlotSelected;
        UIUnitSlot.unitSlotDeselcted -= HandleunitSlotDeselcted;
        ResourceScanner.scannerSelected -= HandlescannerSelected;
        ResourceScanner.scannerDeselected -= HandlescannerDeselected;
        ResourceScanner.scannerScanComplete -= HandlescannerScanComplete;
        Planet.planetSelected -= HandleplanetSelected;
    }
    private void HandlescannerScanComplete(GameObject obj, int collection)
    {
        ScanAndUpdateResourcesLeft();
        isScanning = false;
    }
    private void HandlescannerDeselected(GameObject obj, int collectedAmount)
    {
        // When genericTouchEvent fires, several scanners raise deselection at once, so only the
        // one currently shown clears the details.
        if (obj == currentSelectedScanner)
        {
            UIScannerDetails.SetActive(false);
            ScannerCollectedText.text = "0";
            currentSelectedScanner = null;
        }
    }
    void HandlescannerSelected(GameObject obj, int collectedAmount)
    {
        currentSelectedScanner = obj;
        UIScannerDetails.SetActive(true);
        ScannerCollectedText.text = collectedAmount.ToString();
        // Selecting an existing scanner cancels any pending placement.
        Singleton<GameManager>.Instance.ResetUnitSlotEvent();
        scanner = null;
        allowedToPlace = false;
        // Listeners are cleared first so one press posts one message; the amount is captured now,
        // at selection time.
        TweetButton.onClick.RemoveAllListeners();
        TweetButton.onClick.AddListener(() => Singleton<VELTEREL_TwitterManager>.Instance.PostTweet(tweetString1 + collectedAmount + tweetString2));
    }
    private void HandleunitSlotSelected(UIUnitSlot.SlotType slotType)
    {
        if (slotType == UIUnitSlot.SlotType.ScannerSlot)
        {
            ResetActiveSelectedScanners();
            // The unit to place comes from the shared GameManager constants; with none held,
            // placement stays disarmed.
            scanner = Singleton<GameManager>.Instance.constants.currentSelectedUnitObject;
            if (scanner != null)
            {
                allowedToPlace = true;
            }
        }
    }
    private void HandleunitSlotDeselcted(UIUnitSlot.SlotType slotType)
    {
        if (slotType == UIUnitSlot.SlotType.ScannerSlot)
        {
            allowedToPlace = false;
        }
    }
    public void Initialize(string planetName, Planet planetScript, bool isFirstTimeScan)
    {
        PlanetNameText.text = planetName;
        // The initial total sets the slider's range and the density label, and stays the reference
        // for the colour thresholds in ScanAndUpdateResourcesLeft.
        totalResources = planetScript.GetInitialResources();
        ResourcesLeftSlider.maxValue = totalResources;
        ResourcesLeftSlider.minValue = 0;
        PlanetScript = planetScript;
        // Saved scanners are replayed only when the caller flags this as the first scan.
        if (isFirstTimeScan)
        {
            StartCoroutine(LoadScanners());
        }
        DetermineResourceDensity(totalResources);
        Singleton<UITutorialSystem>.Instance.ShowTutorial(UITutorialSystem.TutorialType.PlanetScan);
    }
    private void DetermineResourceDensity(int totalRes)
    {
        // Bands are half-open: 9999 is Low, 15000 Medium, 39999 High and 40000 Extreme;
        // ResetToDefaults passes 0, giving Low.
        if (totalRes < 10000)
        {
            DensityText.text = ResourceDensity.Low.ToString();
        }
        else if (totalRes < 20000)
        {
            DensityText.text = ResourceDensity.Medium.ToString();
        }
        else if (totalRes < 40000)
        {
            DensityText.text = ResourceDensity.High.ToString();
        }
        else
        {
            DensityText.text = ResourceDensity.Extreme.ToString();
        }
    }
    void PlanetClicked(Vector3 pos, GameObject planet)
    {
        if (allowedToPlace)
        {
            PlaceScanner(pos, planet);
        }
    }
    private void ResetActiveSelectedScanners()
    {
        if (genericTouchEvent != null)
        {
            genericTouchEvent(gameObject);
        }
    }
    private void PlaceScanner(Vector3 pos, GameObject touchedObj)
    {
        Vector3 position = touchedObj.transform.position;
        // Direction from the planet's center to the hit point, which becomes the scanner's facing
        // so its ring lies flat on the surface.
        Vector3 normal = (pos - position).normalized;
        ResourceScanner rs = scanner.GetComponent<ResourceScanner>();
        rs.Initialize(pos, normal, true);
        // Parenting comes before saving, so the stored localPosition is relative to
        // ScannersParent, which LoadScanners later feeds to InitializeRepeat.
        scanner.transform.SetParent(PlanetScript.ScannersParent.transform);
        PlanetScript.AddScannerEntry(scanner);
        allowedToPlace = false;
        isScanning = true;
        Singleton<GameManager>.Instance.ResetUnitSlotEvent();
        Singleton<GameDataManager>.Instance.SetPlanetScannerData(PlanetScript.GetPlanetName(), scanner.name, scanner.transform.localPosition);
        // One scanner of this name is taken from the player's stock; clearing the held references
        // and allowedToPlace stops a second click placing the same object.
        Singleton<ResourceManager>.Instance.TakeVirtualGood(scanner.name, 1);
        scanner = null;
        Singleton<GameManager>.Instance.constants.currentSelectedUnitObject = null;
    }
    private IEnumerator LoadScanners()
    {
        List<PlanetScannerDetails> scanners = Singleton<GameDataManager>.Instance.GetAllScannersFor(PlanetScript.GetPlanetName());
        GameObject loadingCanvas = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "GenericLoadingCanvas");
        // Each saved scanner comes from the pool, is placed by its stored local position and
        // rescans without animation or payout; yielding once per scanner spreads the work over
        // frames behind the loading canvas.
        for (int i = 0; i < scanners.Count; i++)
        {
            GameObject scanner = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.Building, scanners[i].scannerName);
            ResourceScanner rs = scanner.GetComponent<ResourceScanner>();
            scanner.transform.SetParent(PlanetScript.ScannersParent.transform);
            rs.InitializeRepeat(scanners[i].position);
            PlanetScript.AddScannerEntry(scanner);
            yield return null;
        }
        ScanAndUpdateResourcesLeft();
        Singleton<GeneralPool>.Instance.returnItemToPool(loadingCanvas);
    }
    void ScanAndUpdateResourcesLeft()
    {
        ResourcesLeftSlider.value = PlanetScript.GetAmountOfResourcesLeftOnPlanet();
        // These compare against integer halves and sixths of the initial total, and the red check
        // runs second so it wins: with 30000, 12000 left is yellow and 4000 is red.
        if (ResourcesLeftSlider.value < (totalResources / 2))
        {
            SliderImage.color = Color.yellow;
        }
        if (ResourcesLeftSlider.value < (totalResources / 6))
        {
            SliderImage.color = Color.red;
        }
    }
    /// <summary>
    /// Hooked up to a UI Button which fires as the player requests to close scan UI
    /// </summary>
    public void CloseScanner()
    {
        if (!isScanning)
        {
            ResetActiveSelectedScanners();
            Singleton<GameManager>.Instance.ResetUnitSlotEvent();
            // The panel goes back to the pool only when something listens for closingScanUI.
            if (closingScanUI != null)
            {
                closingScanUI(gameObject);
                Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
            }
        }
    }
    public void RotatePlanetLeft()
    {
        PlanetScript.RotatePlanetLeft();
    }
    public void RotatePlanetRight()
    {
        PlanetScript.RotatePlanetRight();
    }
    public void StopRotation()
    {
        PlanetScript.StopRotating();
    }
    public void ShowTutorial()
    {
        Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.TutorialUI, "PlanetScanTutorial");
    }
    public void ResetToDefaults()
    {
        // Clears the binding and held scanner so a pooled panel starts unarmed; Initialize must
        // run again before planet clicks or rotation calls, which use PlanetScript.
        Singleton<GameManager>.Instance.constants.currentSelectedUnitObject = null;
        scanner = null;
        allowedToPlace = false;
        totalResources = 0;
        PlanetScript = null;
        DetermineResourceDensity(totalResources);
    }
}
