using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

/* ====================================================================
 * GUIPodScript - class to handle pod-GUI interactions
 * --------------------------------------------------------------------
 * pod locations could be either weapon pods or module pods. this script
 * handles drag-drop, object assignment to pods and provides a unified
 * data interface for pod related datas. 
 * --------------------------------------------------------------------
 */
public class GUIPodScript : MonoBehaviour, IDragDrop, IPointerUpHandler, IPointerEnterHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler
{

    public enum PodType
    {
        WeaponPod,
        ModulePod
    }

    public GameObject PodIndicator;
    public GameObject ModulePodBG;
    public GameObject LockObj;
    public GameObject rangeEdgeObject;

    public PodType podType;
    public bool isLocked;

    public delegate void GUIPodEvent(GameObject obj);
    public static event GUIPodEvent showRange;
    public static event GUIPodEvent hideRange;

    public static event GUIPodEvent weaponPodClicked;
    public static event GUIPodEvent modulePodClicked;
    public static event GUIPodEvent modulePODAvailable;
    public static event GUIPodEvent weaponPODAvailable;
    public static event GUIPodEvent weaponDropped;
    public static event GUIPodEvent moduleDropped;

    public bool showTutorialHandForThisPod = false;

    [HideInInspector, SerializeField]
    private bool preInitPower = false;
    [HideInInspector, SerializeField]
    private bool preInitCrystals = false;
    [HideInInspector, SerializeField]
    private bool preInitWeapon = false;
    [SerializeField, HideInInspector]
    private string preInitWeaponName = null;
    [SerializeField, HideInInspector]
    private Tags.GameTags preInitWeaponTag;

    //when the game does something after the pod has a module slotted, it needs to be able to access the
    //module script - it does that through this variable
    public GameObject placedUnit;
    public bool isOccupied;

    //incrementing pos for du we dock into this pod
    public Vector3 duPosForThisPod;

    //called when an item is dropped onto a pod, any script can subscribe to this event and provide the receiving script an interface
    public delegate void SlotItemDropped(GameObject dropppedObj);
    public static event SlotItemDropped slotItemDropped;

    public static  event System.Action checkPodAvail;

    //pod related data
    private GameManager gameManager;
    public Vector3 position;
    private bool unitDocked = false;

    //lock icon
    private UnityEngine.UI.Image lockIcon;


    public GameObject RangeEdge { get { return rangeEdgeObject; } }
    public bool PreInitWeapon { get { return preInitWeapon; } }

    void OnEnable()
    {        
        DefenseUnit.informDeath += HandleinformDeath;
        GameManager.droppableObjectReturned += HandledroppableObjectReturned;
        GameManager.letTheGameBegin += HandleletTheGameBegin;
        GUIPodScript.slotItemDropped += HandleslotItemDropped;
        UIUnitSlot.unitSlotSelected += HandleunitSlotSelected;
        ResourceProductionUnit.informSellOfModule += HandleinformSellOfModule;
    }

    void OnDisable()
    {        
        DefenseUnit.informDeath -= HandleinformDeath;
        GameManager.droppableObjectReturned -= HandledroppableObjectReturned;
        GameManager.letTheGameBegin -= HandleletTheGameBegin;
        GUIPodScript.slotItemDropped -= HandleslotItemDropped;
        UIUnitSlot.unitSlotSelected -= HandleunitSlotSelected;
        ResourceProductionUnit.informSellOfModule -= HandleinformSellOfModule;

        // A disabled pod forgets its unit, so it starts unoccupied when enabled again.
        isOccupied = false;
        placedUnit = null;
    }

    void HandleletTheGameBegin()
    {
        if(podType == PodType.ModulePod)
        {
            // Power takes precedence when both module pre-init flags are set.
            if (preInitPower)
                StartCoroutine(DropUnit("PowerModule", Tags.GameTags.Building));
            else if (preInitCrystals)
                StartCoroutine(DropUnit("CrystalModule", Tags.GameTags.Building));
        } else if (podType == PodType.WeaponPod)
        {
            // A weapon pre-init needs a name; the pool is searched with preInitWeaponTag.
            if (preInitWeapon && preInitWeaponName != null)
                StartCoroutine(DropUnit(preInitWeaponName, preInitWeaponTag));
        }
    }

    void HandleinformSellOfModule(GameObject module)
    {
        // Selling frees the pod and returns it to the free count. Unlike death, it does not touch
        // the survival targeting state.
        if (module == placedUnit)
        {
            isOccupied = false;
            placedUnit = null;
            Singleton<GameManager>.Instance.IncreasePodCountFor(podType);
            if (checkPodAvail != null)
                checkPodAvail();
        }
    }

    void HandleinformDeath(GameObject DUnit)
    {
        if (DUnit == placedUnit)
        {
            isOccupied = false;
            placedUnit = null;
            Singleton<GameManager>.Instance.IncreasePodCountFor(podType);

            // Stop the survival targeting loop before it draws another frame, because it reads
            // placedUnit.transform and placedUnit is now null.
            if (SM_EnemySearcher != null)
			{
				StopCoroutine(SM_EnemySearcher);
				SM_EnemySearcher = null;
				Destroy(EnemyHighlighter);
			}
			Singleton<GameManager>.Instance.HideFollowLine();

            if (checkPodAvail != null)
                checkPodAvail();
        }
    }


    void HandleunitSlotSelected(UIUnitSlot.SlotType slotType)
    {
        if (!isOccupied && !isLocked)
        {
            // The indicator is shown only on free, unlocked pods that match the selected slot
            // type.
            if (slotType == UIUnitSlot.SlotType.WeaponSlot && podType == PodType.WeaponPod)
            {
                if (!PodIndicator.activeInHierarchy)
                    PodIndicator.SetActive(true);
                if (showTutorialHandForThisPod && weaponPODAvailable != null)
                    weaponPODAvailable(gameObject);
            }
            else if (slotType == UIUnitSlot.SlotType.ModuleSlot && podType == PodType.ModulePod)
            {
                if (!PodIndicator.activeInHierarchy)
                    PodIndicator.SetActive(true);
                if (showTutorialHandForThisPod && modulePODAvailable != null)
                    modulePODAvailable(gameObject);
            }
        }
    }

    void HandledroppableObjectReturned()
    {
        // Indicators on all pods are hidden once the dragged object is handed back.
        PodIndicator.SetActive(false);
    }

    void HandleslotItemDropped(GameObject dropppedObj)
    {
        PodIndicator.SetActive(false);
    }
    void Start()
    {
        if (LockObj != null)
        {
            lockIcon = LockObj.GetComponent<UnityEngine.UI.Image>();
            lockIcon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor("UIXMark");
        }

        gameManager  = Singleton<GameManager>.Instance;       

        // A pod that starts locked is left out of the free-pod count. UnlockPOD adds it later.
        if (isLocked)
        {
            LockPOD();
        }
        
        if(!isLocked)
        {
            Singleton<GameManager>.Instance.IncreasePodCountFor(podType);
        }        
    }
    //--------------------------------------------------------------------
    //regular functions to be used in tutorial etc
    //--------------------------------------------------------------------
    private void LockPOD()
    {
        if (LockObj != null)
        {
            LockObj.SetActive(true);                        
        }

    }
    private void UnlockPOD()
    {
        if (LockObj != null)
        {
            LockObj.SetActive(false);
        }

        Singleton<GameManager>.Instance.IncreasePodCountFor(podType);
        
    }
    //--------------------------------------------------------------------
	//drag and drop handling
	//--------------------------------------------------------------------
	#region IDragDrop implementation
	public void DragDrop(GameObject draggingObject)
	{
        if (draggingObject != null)
        {
            // An occupied pod never takes a second unit; the dragged object is handed back.
            if (unitDocked)
            {
                //either return unit back to slot - or something else
                gameManager.constants.ReturnSelectedUnitObject();
            }
            else
            {               
                dropItem(draggingObject);
            }
        }
        // This runs even when draggingObject is null.
        gameManager.ResetUnitSlotEvent();
	}
	#endregion

    //--------------------------------------------------------------------
    //L-CLICK on the pod handling (operations only done if there's something in this pod)
    //--------------------------------------------------------------------
    //left-click (release) handling
    public void OnPointerUp(PointerEventData data)
    {
        if (isOccupied && hideRange != null)
            hideRange(placedUnit);
    }
    //left-click (pressed) handling
    public void OnPointerDown(PointerEventData eventData)
    {        
        if(isOccupied)
        {
            if (showRange != null)
                showRange(placedUnit);
            Singleton<AudioManager>.Instance.PlayAudioClip("ui_select", 0.75f);
        }
    }

    //--------------------------------------------------------------------
    //can be called from the mouse over event sytem function
    public void OnPointerEnter(PointerEventData data)
    {
        // unitDocked snapshots occupancy when the pointer enters. DragDrop and OnClick act on this
        // snapshot, not on isOccupied directly.
        if (isOccupied)
        {
            unitDocked = true;
        }
        else
            unitDocked = false;
    }

    public void OnClick()
    {
        //after the unit is placed, if there's nothing selected - if they possess a dunit script, show the popup, else ignore
        //(search for currently selected droppable object in the level - if there is nothing currently selected)
        if (!isLocked)
        {
            if (unitDocked)
            {
                //there is a unit in this pod, 
                //based on if the current unit is docked, open a popup if the unit is allowed an upgrade
                if (gameManager.constants.currentSelectedUnitObject != null)
                {
                    gameManager.constants.ReturnSelectedUnitObject();
                }
                if (podType == PodType.WeaponPod)
                    OpenUpgradeMenu();

            }
            else//there's no unit in this pod, so it might have an item being dragged onto it
            {
                if (gameManager.constants.currentSelectedUnitObject != null)
                {
                    dropItem(gameManager.constants.currentSelectedUnitObject);
                }
            }
            Singleton<AudioManager>.Instance.PlayAudioClip("ui_tab_select", 0.75f);
        }

        // After a successful drop the selected object was already cleared, so this only hands back
        // an object left selected by a locked pod, a docked pod or a rejected drop.
        if (gameManager.constants.currentSelectedUnitObject != null)
            gameManager.constants.ReturnSelectedUnitObject();

        gameManager.ResetUnitSlotEvent();

        if (podType == PodType.WeaponPod && weaponPodClicked != null)
            weaponPodClicked(gameObject);
        if (podType == PodType.ModulePod && modulePodClicked != null)
            modulePodClicked(gameObject);
    }

	void OpenUpgradeMenu()
	{
      
            if (placedUnit != null)
            {
                GameObject popUp = null;
                // A pod in the upper half of the screen opens the menu below it, and one in the
                // lower half opens it above. Screen.height / 2 is integer division, so a height of
                // 1080 splits at 540.
                if (Camera.main.WorldToScreenPoint(gameObject.transform.position).y >= Screen.height / 2)
                    Singleton<UISystem>.Instance.OpenPopUpAtObject(gameObject,
                                                              "UpgradeMenuDown", UISystem.PopUpPosition.Below, out popUp);
                else
                    Singleton<UISystem>.Instance.OpenPopUpAtObject(gameObject,
                                                              "UpgradeMenuUp", UISystem.PopUpPosition.Above, out popUp);

                if (popUp != null)
                {
                    // The popup prefab is expected to carry an UpgradeMenu component.
                    popUp.GetComponent<UpgradeMenu>().Initialize(placedUnit);
                }

            }        
	}
    //--------------------------------------------------------------------
    //drop unit into pod 
    //--------------------------------------------------------------------    
    void dropItem(GameObject droppedObject)
    {
        if (droppedObject != null)
        {
            //check for PODs and dropped objects
            if ((droppedObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.Building]) && podType == PodType.ModulePod)
                || ((droppedObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.DUnit]) || droppedObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.OUnit])
                     || droppedObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.Explosive])) && podType == PodType.WeaponPod))
            {
                placedUnit = droppedObject;
                isOccupied = true;

                //if it is a module, it should be child of the canvas for UI rendering. if a weapon, render inside
                if (droppedObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.Building]))//module
                {
                    // Parenting to the world UI canvas first and setting localScale to one gives
                    // the module the canvas's world scale. SetParent keeps world scale by default,
                    // so the module keeps that scale under the pod instead of inheriting the pod's
                    // scale.
                    droppedObject.transform.SetParent(gameManager.worldUICanvas.transform);
                    droppedObject.transform.localScale = Vector3.one;
                }

                droppedObject.transform.SetParent(this.gameObject.transform);
                droppedObject.transform.localPosition = Vector3.zero;
                droppedObject.transform.localRotation = this.transform.localRotation;

                //enable the collider on the object, so it can be selected
                droppedObject.GetComponent<Collider2D>().enabled = true;

                // Runs after the object has its final parent, position and rotation.
                droppedObject.GetComponent<ObjectData>().Initialize();

                //increment unit counter
                gameManager.constants.dunitCounter++;

                //reset currently selected object
                gameManager.constants.currentSelectedUnitObject = null;

                // The GameManager pod count tracks free unlocked pods. It drops by one here and
                // rises again on sell, death, unlock, or Start for pods that start unlocked.
                Singleton<GameManager>.Instance.DecreasePodCountFor(podType);
                if (checkPodAvail != null)
                    checkPodAvail();

                // Every enabled pod subscribes to this in OnEnable, so the dropping pod is always
                // a listener. Each listening pod hides its indicator in response.
                slotItemDropped(droppedObject);

                // The check reads this pod's pre-init flags rather than the origin of the drop. A
                // pod with any of these flags set never plays the place sound, including for later
                // manual drops.
                if (!preInitCrystals && !preInitPower && !preInitWeapon)
                    Singleton<AudioManager>.Instance.PlayAudioClip("ui_pod_place", 0.5f);

                if (podType == PodType.WeaponPod)
                {
                    Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_WEAPON_BUILD_COUNT", 1);
                    if (weaponDropped != null)
                        weaponDropped(gameObject);
                }
                else if (podType == PodType.ModulePod)
                {
                    Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_MODULE_BUILD_COUNT", 1);
                    if (moduleDropped != null)
                        moduleDropped(gameObject);
                }
            }
            else//pod slot class mismatch, or low on supply for this pod type
            {                
                gameManager.constants.ReturnSelectedUnitObject();
                gameManager.ResetUnitSlotEvent();
            }
        }

    }

    IEnumerator DropUnit(string name, Tags.GameTags unitTag)
    {
        //small wait before dropping unit
        yield return new WaitForSeconds(Random.Range(0.05f, 0.2f));

        GameObject unit = Singleton<GeneralPool>.Instance.getItemFromPool(unitTag, name);

        // If the pool returns null, dropItem does nothing and the pod stays empty.
        dropItem(unit);
    }

    //effect for survival - dragging from a weapon pod draws a line
    //and lets the weapon lock onto the enemy under the pointer
	#region SM_functions

	#region IBeginDragHandler implementation

	public void OnBeginDrag(PointerEventData data)
	{		
		// Targeting is offered only in survival, on an unlocked weapon pod that holds a unit.
		if (CurrentGame.currentGameType == GameManager.GameType.Survival
            && podType == PodType.WeaponPod && !isLocked && placedUnit!=null)
		{
			PrepareEnemyHighlighter();
			SM_EnemySearcher = StartCoroutine(SM_RaycastSearchEnemies());
		}
	}
	#endregion

	#region IDragHandler implementation

	public void OnDrag(PointerEventData eventData)
	{
	}
	#endregion

	#region IEndDragHandler implementation

	public void OnEndDrag(PointerEventData data)
	{
		if (CurrentGame.currentGameType == GameManager.GameType.Survival
            && podType == PodType.WeaponPod && !isLocked && placedUnit != null)
		{
			// If the unit died mid-drag, the death handler has already stopped the search and
			// destroyed the highlighter.
			if (SM_EnemySearcher != null)
				StopCoroutine(SM_EnemySearcher);
			SM_EnemySearcher = null;
			// The target is picked from the pointer position at release, not from where the
			// highlighter last sat.
			SM_CheckForEnemyOnEnd();
            Singleton<GameManager>.Instance.HideFollowLine();
            Destroy(EnemyHighlighter);
		}
	}
	#endregion
	private void PrepareEnemyHighlighter()
	{
		EnemyHighlighter = new GameObject("EH");
		SpriteRenderer spr = EnemyHighlighter.AddComponent<SpriteRenderer>();

		Color highlighterColor;
		// Opaque green.
		ColorUtility.TryParseHtmlString("#00FF00FF", out highlighterColor);

		spr.color = highlighterColor;
		spr.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor("UICircleTransparent");	
		spr.sortingLayerName = "FX";
		spr.sortingOrder = 10;
		EnemyHighlighter.transform.localScale = new Vector3(0.6f, 0.6f, 1);
		// The highlighter starts parked at outOfScreenPos until the search finds an enemy.
		EnemyHighlighter.transform.position = outOfScreenPos;
	}

	private void SM_CheckForEnemyOnEnd()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Only colliders in SM_FollowerMask count as targets, within 1000 units along the ray.
		RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1000f, 
		                                     Singleton<GameManager>.Instance.constants.SM_FollowerMask);
		if (hit.collider!=null)
		{
			//send this object to the defense unit
			placedUnit.GetComponent<DefenseUnit>().LockOntoATargetAndFollow(hit.collider.gameObject);
		}
	}

	private IEnumerator SM_RaycastSearchEnemies()
	{
		// Runs once per frame until OnEndDrag or the death handler stops it.
		while(true)
		{
			//check if mouse is over an enemy
			//if yes, move enemy highlighter over that enemy
			//else, move that enemy highlighter out of the way
			SM_DrawLineToMousePosition();

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1000f, 
			                                     Singleton<GameManager>.Instance.constants.SM_FollowerMask);
			if (hit.collider!=null)
			{
				EnemyHighlighter.transform.position = hit.collider.transform.position;
			}
			else
			{
				// Parks the highlighter away from view when the pointer is over no enemy.
				EnemyHighlighter.transform.position = outOfScreenPos;
			}

			yield return null;
		}
	}

	private void SM_DrawLineToMousePosition()
	{
		Singleton<GameManager>.Instance.ShowFollowLine(placedUnit.transform.position, 
		                                   Camera.main.ScreenToWorldPoint(Input.mousePosition));
	}
	//the local section that deals with highlighting targets in survival
	private Coroutine SM_EnemySearcher;

	private GameObject EnemyHighlighter;
	private Vector3 outOfScreenPos = new Vector3(100, 100, 0);
	#endregion
}
