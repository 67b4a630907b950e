/*
 * Controls one placed scanner, which draws a ring for its reach, collects the resource objects
 * inside it and pays their total out as coins. Initialize places and faces the scanner, then grows
 * the ring over a second or draws it at once. Both paths end in ScanComplete, which scans, pays,
 * selects and raises scannerScanComplete. InitializeRepeat only redraws and rescans, without
 * payout or events. Selecting one scanner makes every other enabled one deselect, and
 * genericTouchEvent deselects them all.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ResourceScanner : MonoBehaviour, IPointerClickHandler
{
    public LineRenderer radiusRing;
    float radius;
    public LayerMask scannerMask;
    SphereCollider col;
    /// <summary>
    /// Running sum over every ScanArea call on this object, only ever added to here; it rides along
    /// in every event as the haul.
    /// </summary>
    int totalResourcesGathered;
    public ParticleSystem effect1;
    int collisionNumber;
    /// <summary>
    /// The ring gets segments + 1 vertices so the last repeats the first and closes the loop.
    /// </summary>
    int segments = 30;
    public delegate void ResourceScannerEvent(GameObject obj, int collection);
    public static event ResourceScannerEvent scannerSelected;
    public static event ResourceScannerEvent scannerDeselected;
    public static event ResourceScannerEvent scannerScanStarted;
    public static event ResourceScannerEvent scannerScanComplete;
    private string bonusText = "You just collected {0} <color=yellow>Coins</color>\nBonus: Watch a short video and add another {1} Coins?(Max 500)\n\nOne time offer for this scanner";

    #region Event Handlers
    public void OnPointerClick(PointerEventData eventData)
    {
        SelectScanner();
    }
    private void OnEnable()
    {
        PlanetScanningScript.genericTouchEvent += HandlegenericTouchEvent;
        scannerSelected += HandlescannerSelected;
    }
    private void OnDisable()
    {
        PlanetScanningScript.genericTouchEvent -= HandlegenericTouchEvent;
        scannerSelected -= HandlescannerSelected;
    }
    private void HandlescannerSelected(GameObject obj, int collection)
    {
        // Every scanner, this one included, hears each selection; only the others deselect.
        if (obj != gameObject)
        {
            DeselectScanner();
        }
    }
    private void HandlegenericTouchEvent(GameObject obj)
    {
        DeselectScanner();
    }
    #endregion
    void Awake()
    {
        // With no ring assigned, the collider is never read and radius stays 0.
        if (radiusRing == null)
        {
            Debug.LogError("Line Renderer not found!");
            return;
        }
        col = GetComponent<SphereCollider>();
        radius = col.radius;
    }
    /// <summary>
    /// Primary Initialization
    /// </summary>
    public void Initialize(Vector3 position, Vector3 normal, bool animate = false)
    {
        ShowRadiusRing();
        transform.position = position;
        // The ring is drawn in local XY, so facing along the surface normal lays it flat, and
        // local space keeps it following this transform.
        transform.forward = normal;
        radiusRing.SetVertexCount(0);
        radiusRing.SetVertexCount(segments + 1);
        radiusRing.useWorldSpace = false;
        if (animate)
        {
            AnimateRing();
        }
        else
        {
            CreateScanArea(radius);
            ScanComplete();
        }
        if (scannerScanStarted != null)
        {
            scannerScanStarted(gameObject, totalResourcesGathered);
        }
        Singleton<AudioManager>.Instance.PlayAudioClip("ui_pod_place");

    }
    /// <summary>
    /// Re-Initialization since it won't be animating
    /// </summary>
    public void InitializeRepeat(Vector3 position)
    {
        HideRadiusRing();
        transform.localPosition = position;
        // Unlike Initialize, the facing here is rebuilt as the direction from the parent's
        // position to this object.
        Vector3 normal = (transform.position - transform.parent.position).normalized;
        transform.forward = normal;
        radiusRing.SetVertexCount(0);
        radiusRing.SetVertexCount(segments + 1);
        radiusRing.useWorldSpace = false;
        // No ScanComplete here, so replayed scans pay nothing, raise no events and select nothing.
        CreateScanArea(radius);
        ScanArea();     //Need to do scanarea because it does not animate!

    }
    void CreateScanArea(float r)
    {
        float x, y;
        float z = 0;
        // Starts at 20 degrees and steps 360/30 = 12, so vertex 30 sits at 380, the same point as
        // vertex 0; r is the current radius, which the tween grows from 0.
        float angle = 20f;
        for (int i = 0; i < (segments + 1); i++)
        {
            x = Mathf.Sin(Mathf.Deg2Rad * angle) * r;
            y = Mathf.Cos(Mathf.Deg2Rad * angle) * r;
            radiusRing.SetPosition(i, new Vector3(x, y, z));
            angle += (360f / segments);
        }
    }
    void ScanArea()
    {
        // Every hit on scannerMask must carry a PlanetResource. Each is disabled after counting,
        // and inactive colliders aren't returned by OverlapSphere, so no resource is counted
        // twice.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, radius, scannerMask);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            totalResourcesGathered += hitColliders[i].GetComponent<PlanetResource>().ResourceValue;
            collisionNumber++;
            hitColliders[i].gameObject.SetActive(false);
        }
    }
    void AnimateRing()
    {
        // Tweens the drawn radius from 0 to the collider radius over one second, easing out, and
        // scans only when it finishes.
        LeanTween.value(gameObject, CreateScanArea, 0, radius, 1f).
            setEase(LeanTweenType.easeOutCubic).
            setOnComplete(ScanComplete);
    }
    void ScanComplete()
    {
        ScanArea();

        //send the resources info we have!
        GiveGatheredResourcesToUser();

        // Selecting after paying sends scannerSelected with the new total for the panel to show;
        // scannerScanComplete then lets the panel refresh and allow closing.
        SelectScanner();
        if (scannerScanComplete != null)
        {
            scannerScanComplete(gameObject, totalResourcesGathered);
        }
    }
    private void GiveGatheredResourcesToUser()
    {
        Singleton<ResourceManager>.Instance.AddResource(ResourceManager.ResourceType.Coin, totalResourcesGathered);
        Singleton<UISystem>.Instance.ShowGenericUINotification("+ " + totalResourcesGathered, "coins_gold", UISystem.NotificationLocation.Top);
        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_PLANET_SCAN_COUNT", 1);
        Singleton<GameStatistics>.Instance.LogMaxStat("STAT_ONE_SHOT_SCAN_AMOUNT_MAX", totalResourcesGathered);
        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_TOTAL_GATHERED_WITH_SCANS", totalResourcesGathered);

        //Ad Award
        int threshold = totalResourcesGathered;
        // The bonus offer is capped at 500: a 740 haul offers 500, a 320 haul offers 320.
        if (totalResourcesGathered > 500) { threshold = 500; }

        if (Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable())
        {
            GameObject rewardUI = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "RewardedVideoMenu");
            rewardUI.GetComponent<UIRewardedVideo>().Initialize(string.Format(bonusText, totalResourcesGathered, threshold), threshold);
        }
    }

    #region Private Helpers
    void ShowRadiusRing() { radiusRing.enabled = true; }
    void HideRadiusRing() { radiusRing.enabled = false; }
    void SelectScanner()
    {
        ShowRadiusRing();
        if (!effect1.isPlaying)
        {
            effect1.Play();
        }
        if (scannerSelected != null)
        {
            scannerSelected(gameObject, totalResourcesGathered);
        }
        Singleton<AudioManager>.Instance.PlayAudioClip("ui_scanner_select", 0.4f);
    }
    void DeselectScanner()
    {
        HideRadiusRing();
        effect1.Stop();
        if (scannerDeselected != null)
        {
            scannerDeselected(gameObject, totalResourcesGathered);
        }
    }
    #endregion
}
