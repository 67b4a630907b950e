/*
 * Runs one unit slot in the UI bar, holding a weapon, module or scanner unit. While initMode is
 * set, Initialize fills the slot and its cancel button hands the unit back. Once letTheGameBegin
 * fires, a press takes a pooled copy of the unit into
 * gameManager.constants.currentSelectedUnitObject, and a release over a UIPod collider passes it
 * to that pod's IDragDrop. A pod drop whose name matches UnitName spends crystals and power and
 * starts a LeanTween cooldown. Whether the slot can be used depends on the CP and PP resources,
 * the cooldown and pod counts, and static events keep the slots in step so touching one clears the
 * others.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ResetToDefaults is the public reset entry, and for assignable slots it also restores the object
/// name saved in Awake.
/// </summary>
public class UIUnitSlot : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler,IPointerClickHandler,IReset{
	
	public enum SlotType{
		WeaponSlot,
		ModuleSlot,
		ScannerSlot
	}

	#region Static Events
	public delegate void UnitSlotTouched(GameObject touchedSlot, SlotType slotType);
	/// <summary>
	/// Raised without a null check on pointer down and pointer up; every enabled slot listens and
	/// clears its own selection unless it is the sender.
	/// </summary>
	public static event UnitSlotTouched unitSlotTouched;
	public delegate void UnitSlotReturnUnit(GameObject slot, string unitName);
	/// <summary>
	/// Raised by ReturnUnit only while in init mode with a unit assigned, so listeners can take the
	/// named unit back.
	/// </summary>
	public static event UnitSlotReturnUnit unitSlotReturnUnit;
	public delegate void UnitSlotSelected(SlotType slotType);
	public static event UnitSlotSelected unitSlotSelected;	
	/// <summary>
	/// Raised on release when the slot was already clicked and the pointer is still inside, after
	/// the held object is returned.
	/// </summary>
	public static event UnitSlotSelected unitSlotDeselcted;
    public static event System.Action<GameObject> uiSlotTouched;
	public static event System.Action<GameObject> uiWeaponSlotSelectable;
	public static event System.Action<GameObject> uiModuleSlotSelectable;
	#endregion

	#region Private Fields

	/// <summary>
	/// clicked is toggled by OnPointerClick; inside is set on press or enter and cleared on exit,
	/// and together they pick the branch taken in OnPointerUp.
	/// </summary>
	bool clicked;
	bool inside;
	bool selected;
	bool isCoolingDown;
	/// <summary>
	/// Starts true so slot types without a pod mapping are never blocked by CheckForEmptyPods.
	/// </summary>
	bool isPodAvailable = true;

	/// <summary>
	/// Unity appends "(Clone)" to instantiated copies, so it is stripped here before being restored
	/// in ResetToDefaults.
	/// </summary>
	string originalName;

	/// <summary>
	/// A pooled object is moved to this world position as soon as it is taken on press.
	/// </summary>
	Vector3 outOfScreenPos = new Vector3(200f,200f,0f);

	Image slotBG;
	Button slotButton;

    /// <summary>
    /// ScannerSlot has no entry, so CheckForEmptyPods leaves isPodAvailable as it is for scanners.
    /// </summary>
    Dictionary<SlotType, GUIPodScript.PodType> podTypeForSlotType = new Dictionary<SlotType, GUIPodScript.PodType>(){
            {SlotType.ModuleSlot,GUIPodScript.PodType.ModulePod},
            {SlotType.WeaponSlot,GUIPodScript.PodType.WeaponPod}
     };

	GameObject dragginObject;
	GameManager gameManager;
	#endregion

	//Exposed Fields
	public GameObject slot;
	public Button CancelButton;
	public bool assignable;
	public Image slotCover;
	public GameObject slotSelectIndicator;
	public SlotType slotType;
	public Image icon;
	public GameObject ResourcesRequiredObj;
	public Text crystalsReqText;
	public Text powerReqText;
	public string UnitName;
	public int rechargeTime;
	public Image CurrentUPGLevelIcon;
	
	//Game Play Fields
	public bool initMode = true;
	public int resReq,powerReq;
	public string UnitTagName;
	public bool unitAssigned;

	void Awake(){
		// Needs slot assigned in the inspector with a Button and an Image on it.
		slotButton = slot.GetComponent<Button>();
		slotBG = slot.GetComponent<Image>();
		originalName = gameObject.name.Replace("(Clone)",string.Empty);
	}

	void OnEnable(){
		// Each subscription is removed in OnDisable, so disabled slots ignore these events.
		unitSlotTouched += HandleunitSlotTouched;
		GameManager.resetUnitSlot += HandleresetUnitSlot;
		GameManager.letTheGameBegin += HandleletTheGameBegin;
		GUIPodScript.slotItemDropped += HandleslotItemDropped;
		ResourceManager.updateResources += HandleupdateResources;
		GUIPodScript.checkPodAvail += HandlecheckPodAvail;
	}
	
    void OnDisable(){
		unitSlotTouched -= HandleunitSlotTouched;
		GameManager.resetUnitSlot -= HandleresetUnitSlot;
		GameManager.letTheGameBegin -= HandleletTheGameBegin;
		GUIPodScript.slotItemDropped -= HandleslotItemDropped;
		ResourceManager.updateResources -= HandleupdateResources;
		GUIPodScript.checkPodAvail -= HandlecheckPodAvail;
    }

	void HandlecheckPodAvail ()
	{
		// Pod counts are refreshed first so CheckAvailability uses the current isPodAvailable.
		CheckForEmptyPods();
		CheckAvailability();
	}

    void HandleupdateResources (ResourceManager.ResourceType resType)
    {
        CheckAvailability();
    }

    void HandleslotItemDropped (GameObject dropppedObj)
    {
    	// Resources are spent once for each matching drop, then the slot is locked until its
    	// cooldown ends.
    	if(dropppedObj.name.Equals(UnitName)){
			Singleton<ResourceManager>.Instance.DecreaseCrystals(resReq);
			Singleton<ResourceManager>.Instance.DecreasePower(powerReq);
			CooldownSlot();
	    }
    }

    void HandleletTheGameBegin ()
    {
        // Leaving init mode turns on the pointer handlers; the cancel button is hidden and the
        // costs are shown.
        ExitInitMode();
        CheckAvailability();
        CancelButton.gameObject.SetActive(false);
        AssignAndMoveResourcesRequiredObject();
    }

    void HandleresetUnitSlot ()
    {
        ResetSlotParams();
    }

    void HandleunitSlotTouched(GameObject touchedSlot, SlotType slotType)
    {
        if(touchedSlot != gameObject) 
			ResetSlotParams();
    }
	
    void Start(){
		ResetSlotCoverState();
		gameManager = Singleton<GameManager>.Instance;
		
		CancelButton.onClick.AddListener (()=> {
			ReturnUnit();
			Singleton<AudioManager>.Instance.PlayAudioClip("ui_close_menu",0.75f);
		});
	}

	/// <summary>
	/// For example, a WeaponSlot looks up WeaponPod, and a count of 0 marks the slot unavailable
	/// until a later check finds a free pod.
	/// </summary>
	void CheckForEmptyPods(){
		if(podTypeForSlotType.ContainsKey(slotType)){
			int count = Singleton<GameManager>.Instance.GetPodAvailCountForPodType(podTypeForSlotType[slotType]);
			if(count > 0){
                isPodAvailable = true;
            }else{
                isPodAvailable = false;
            }
		}
	}
	
	void ReturnUnit(){

		if(initMode && unitAssigned){
			unitSlotReturnUnit(gameObject,UnitName);
		}
		
		ResetSlot();
		ResetUpgLevelIcon();
	}

	/// <summary>
	/// Only assignable slots lose their unit data and costs. Every slot has its tween cancelled, so
	/// CooldownFinished cannot fire late, and is then re-enabled.
	/// </summary>
	void ResetSlot(){
		
		CancelButton.gameObject.SetActive(false);
		
		if(assignable){
			UnitName = null;
			UnitTagName = null;
			unitAssigned = false;
			icon.sprite = gameManager.GetEmtptyIcon();
			resReq = 0;
			powerReq = 0;
			rechargeTime = 0;
			initMode = true;
			isCoolingDown = false;
		}
		
		LeanTween.cancel(gameObject);
		isPodAvailable = true;
		ResetSlotCoverState();
		ResetSlotParams();
		ResetUpgLevelIcon();
		HideResourceRequiredObject();
		EnabelSlot();
	}

	void ResetSlotParams(){
		clicked = false;
		inside = false;
		slotSelectIndicator.SetActive(false);
	}

	void ResetUpgLevelIcon(){

		// Only weapon slots show an upgrade level.
		if(slotType == SlotType.WeaponSlot && CurrentUPGLevelIcon != null){
			CurrentUPGLevelIcon.sprite =Singleton<SpritesManager>.Instance.GetEmptySprite();
		}
	}

	/// <summary>
	/// In play on an interactable slot, a press marks the selection. Unless the slot is already
	/// clicked, it returns any held object and takes a fresh one from the pool. Pool errors are
	/// logged, not rethrown. uiSlotTouched fires in every mode.
	/// </summary>
	public void OnPointerDown(PointerEventData data){

		if(!initMode && slotButton.interactable){

			slotSelectIndicator.SetActive(true);
			unitSlotTouched(gameObject,slotType);

			if(!clicked){

				if(gameManager.constants.currentSelectedUnitObject != null){
					gameManager.constants.ReturnSelectedUnitObject();
				}
				
				// Marked inside so that releasing on the slot itself is not treated as a drop.
				inside = true;

				try{
					gameManager.constants.currentSelectedUnitObject = Singleton<GeneralPool>.Instance.getItemFromPool(UnitTagName,UnitName);
					gameManager.constants.currentSelectedUnitObject.transform.position = outOfScreenPos;
					
					if(unitSlotSelected != null){
						unitSlotSelected(slotType);
					}
				}catch(System.Exception e){						
						Debug.LogException(e);
				}
			}
		}

        if (uiSlotTouched != null)
        {
            uiSlotTouched(gameObject);
        }
	}
	
	public void OnPointerUp(PointerEventData data){
		
		if(!initMode && slotButton.interactable){

			unitSlotTouched(gameObject,slotType);
			
			// Drag case: the pointer left the slot before release. An overlap test at the release
			// point on UIMask hands the object to a UIPod, and any other hit or no hit returns it.
			if(gameManager.constants.currentSelectedUnitObject != null && !clicked && !inside){

				Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(data.position),gameManager.constants.UIMask);

				if(hit == null){
					gameManager.constants.ReturnSelectedUnitObject();
				}else{

					if(hit.CompareTag(Tags.TagValues[(int)Tags.GameTags.UIPod])){
						//DragDrop interface
						IDragDrop d = hit.gameObject.GetComponent(typeof(IDragDrop)) as IDragDrop;
						d.DragDrop(gameManager.constants.currentSelectedUnitObject);
					}else{
						gameManager.constants.ReturnSelectedUnitObject();
					}
				}

				slotSelectIndicator.SetActive(false);
								
			}else if(gameManager.constants.currentSelectedUnitObject != null && clicked && inside){
					gameManager.constants.ReturnSelectedUnitObject();
					if(unitSlotDeselcted != null){
						unitSlotDeselcted(slotType);
					}
			}
			
			StopAllCoroutines();
		}
	}
	
	/// <summary>
	/// Unity runs pointer up before click, so release logic sees the previous click state. Trace:
	/// on the first tap, press takes the object, release does nothing, and click sets clicked. On
	/// the second tap, press skips pooling, release returns the object and raises deselect, and
	/// click clears clicked.
	/// </summary>
	public void OnPointerClick(PointerEventData data){

		if(!initMode && slotButton.interactable){

			if(!clicked){
				clicked = true;
				slotSelectIndicator.SetActive(true);
				Singleton<AudioManager>.Instance.PlayAudioClip("ui_slot_select",0.75f);
			}else{
				clicked = false;
				slotSelectIndicator.SetActive(false);
				Singleton<AudioManager>.Instance.PlayAudioClip("ui_slot_deselect",0.75f);				
			}	
		}else{
			// A denied click happens in init mode or while the button is not interactable.
			Singleton<AudioManager>.Instance.PlayAudioClip("ui_deny",0.75f);
		}		
	}
	
	public void OnPointerEnter(PointerEventData data){
		if(!initMode){
			inside = true;
		}
	}
	
	public void OnPointerExit(PointerEventData data){	
		if(!initMode){
			inside = false;
		}
	}

	/// <summary>
	/// Moves the held object to the mouse every frame with z forced to 0, looping until the
	/// coroutine is stopped.
	/// </summary>
	IEnumerator StartDrag(){

		if(gameManager.constants.currentSelectedUnitObject == null){
			yield return null;
		}else{
			
			while(true){
				
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				pos = new Vector3(pos.x,pos.y,0f);
				gameManager.constants.currentSelectedUnitObject.transform.position = pos;
				
				yield return null;
			}
		}
	}

	/// <summary>
	/// Copies cost and recharge data from UnitDetails and shows the icon and upgrade level. The tag
	/// comes from unit.type and picks the pool used on press.
	/// </summary>
	public void Initialize(string name){

		UnitName = name;
		UnitWeapon unit = Singleton<UnitDetails>.Instance.GetUnitWeapon(name);
		UnitTagName = unit.type.ToString();
		icon.sprite = Singleton<SpritesManager>.Instance.GetIconForUnit(UnitName);
		
		unitAssigned = true;

		resReq = unit.ResourceRequired;
		powerReq = unit.PowerRequired;
		// The cast truncates, so a recharge time of 2.7 becomes 2 seconds.
		rechargeTime = (int)unit.RechargeTime;
		
		CurrentUPGLevelIcon.sprite = Singleton<GameManager>.Instance.GetIconForUpgradeLevel(Singleton<GameDataManager>.Instance.GetUnitUpgradeLevel(name));
		CancelButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// A shortage of either resource disables the slot, and each text is coloured on its own: CP 5
	/// against resReq 8 with PP 10 against powerReq 3 shows crystals red and power green. When
	/// resources suffice, a cooling slot's state is left alone.
	/// </summary>
	void CheckAvailability(){
		
		if(Singleton<ResourceManager>.Instance.CP < resReq || Singleton<ResourceManager>.Instance.PP < powerReq){
			DisableSlot();
			
			if(Singleton<ResourceManager>.Instance.CP < resReq){
				crystalsReqText.color = Color.red;
			}else{
				crystalsReqText.color = Color.green;
			}
			
			if(Singleton<ResourceManager>.Instance.PP < powerReq){
				powerReqText.color = Color.red;
			}else{
				powerReqText.color = Color.green;
			}
		}else{
				
				crystalsReqText.color = Color.green;
				powerReqText.color = Color.green;
				
				if(!isCoolingDown && isPodAvailable){
					EnabelSlot();
				}else if(!isCoolingDown && !isPodAvailable){
				    DisableSlot();
				}
		}
	}

	void AssignAndMoveResourcesRequiredObject(){
		
		ResourcesRequiredObj.SetActive(true);
		crystalsReqText.text = resReq.ToString();
		powerReqText.text = powerReq.ToString();
	}

	void HideResourceRequiredObject(){
		if(ResourcesRequiredObj != null){
			ResourcesRequiredObj.SetActive(false);
		}
	}

	void CooldownSlot(){
		DisableSlot();
		slotCover.fillAmount = 1f;
		slotCover.enabled = true;
		isCoolingDown = true;

		// The cover fill goes from 1 to 0 over rechargeTime seconds, then CooldownFinished clears
		// the flag and checks again.
		LeanTween.value(gameObject,ChangeFillAmountForSlotCover,1f,0f,rechargeTime).setOnComplete(CooldownFinished);
	}

	void ChangeFillAmountForSlotCover(float val){
		slotCover.fillAmount = val;
	}

	void CooldownFinished(){
		isCoolingDown = false;
		ResetSlotCoverState();
		CheckAvailability();
	}

	void DisableSlot(){
		icon.color = slotButton.colors.disabledColor;
		slotBG.color = slotButton.colors.disabledColor;
		slotButton.interactable = false;
	}

	void EnabelSlot(){
				
		icon.color = slotButton.colors.normalColor;
		slotBG.color = slotButton.colors.normalColor;
		slotButton.interactable = true;

		// Only weapon and module slots announce that they can be selected; scanners raise nothing.
		if(slotType == SlotType.WeaponSlot){
			if(uiWeaponSlotSelectable != null) uiWeaponSlotSelectable(gameObject);
		}else if(slotType == SlotType.ModuleSlot){
			if(uiModuleSlotSelectable != null) uiModuleSlotSelectable(gameObject);
		}
	}

	void ResetSlotCoverState(){
		slotCover.enabled = false;
		slotCover.fillAmount = 1f;
	}

	public void ExitInitMode(){
		initMode = false;
	}

	public void EnterInitMode(){
		initMode = true;
	}

	public void ResetToDefaults(){

		if(assignable){
			gameObject.name = originalName;
			CurrentUPGLevelIcon.sprite = Singleton<SpritesManager>.Instance.GetEmptySprite();
		}

		ResetSlot();
	}
}
