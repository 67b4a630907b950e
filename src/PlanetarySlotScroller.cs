/*
 * Builds a horizontal carousel of planetary-system slots and snaps it so one slot lines up with
 * this object's x position. slotsList holds an empty pad, one slot per system, a survival-mode
 * slot and a second pad, so real slots sit at indices 1 to Count-2. At drag end the carousel locks
 * to the slot whose collider last entered this object's trigger. It tweens SlotsHolder for 0.5 s
 * and broadcasts slotLockedTo when it settles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class PlanetarySlotScroller : MonoBehaviour, IPointerUpHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler {
    public delegate void SlotLockedTo(GameObject slot);
    public static event SlotLockedTo slotLockedTo;

    public delegate void SlotsDragStarted();
    public static event SlotsDragStarted slotsDragStarted;

    public GameObject SlotsHolder;


    [SerializeField]
    GameObject lastEnteredSlot;

    [SerializeField]
    GameObject lastLockedSlot;

    bool Dragged;

    List<GameObject> slotsList = new List<GameObject>();

    GameObject pad1;
    GameObject pad2;

    public void OnPointerUp(PointerEventData data) {
    }

    public void OnPointerDown(PointerEventData data) {
        HandlescrollContentPointerDown(data);
    }

    public void OnBeginDrag(PointerEventData data) {
        Dragged = true;
       
        if(slotsDragStarted != null) {
            slotsDragStarted();
        }
    }

    /// <summary>
    /// Dragged guards against an end-drag with no matching begin; it is cleared only when a snap
    /// tween finishes.
    /// </summary>
    public void OnEndDrag(PointerEventData data) {
        if(!Dragged) {
            return;
        }

        HandlescrollContentPointerUp(data);
    }

   

    void HandlescrollContentPointerDown(PointerEventData data) {
        LeanTween.cancel(gameObject);
    }

    /// <summary>
    /// dir is +1 for a leftward drag and -1 for a rightward one (Mathf.Sign gives +1 for zero).
    /// Dragging right from the first real slot, or left from the last, re-locks the current slot
    /// instead of following lastEnteredSlot.
    /// </summary>
    void HandlescrollContentPointerUp(PointerEventData data) {
        LeanTween.cancel(gameObject);
        int dir = (int)Mathf.Sign(data.pressPosition.x - data.position.x);
        int lockedSlotIndex = slotsList.IndexOf(lastLockedSlot);
        if(lockedSlotIndex == 1 && dir == -1) {
            LockToSlot(lastLockedSlot);
        } else if(lockedSlotIndex == slotsList.Count - 2 && dir == 1) {
            LockToSlot(lastLockedSlot);
        } else {
            LockToSlot(lastEnteredSlot);
        }
    }

    void Awake() {
        LoadPlanetarySlots();
    }

    void Start() {
        // Adds 1 to skip the leading pad, so psystemSelectPrompt counts from the first real slot.
        StartCoroutine(AutoMoveToSlot(CurrentGame.psystemSelectPrompt+1));
    }

    void LoadPlanetarySlots() {
        List<NORLAVIA_PlanetarySystem> planetSystems = Singleton<PlanetSystemDetails>.Instance.GetAllPlanetarySystems();

        // The two pads bracket the real slots, both in slotsList and under SlotsHolder.
        pad1 = new GameObject();
        pad1.transform.SetParent(SlotsHolder.transform);
        pad1.transform.localScale = Vector3.one;
        slotsList.Add(pad1);

        for(int i = 0 ; i < planetSystems.Count ; i++  ) {
            GameObject planetarySlot = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PlanetarySlot");
            planetarySlot.GetComponent<PlanetarySlot>().Initialize(planetSystems[i].ID);
            ResetSlotPos(planetarySlot);
            slotsList.Add(planetarySlot);
        }
 
        GameObject survivalModeSlot = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PlanetarySlot");
        survivalModeSlot.GetComponent<PlanetarySlot>().Initialize("Survival-Mode", Constants.GameLevels.Scene_SurvivalMode_Select);
        ResetSlotPos(survivalModeSlot);
        slotsList.Add(survivalModeSlot);


        pad2 = new GameObject();
        pad2.transform.SetParent(SlotsHolder.transform);
        pad2.transform.localScale = Vector3.one;
        slotsList.Add(pad2);
    }

    void ResetSlotPos(GameObject slot) {
        slot.transform.SetParent(SlotsHolder.transform);
        slot.transform.localScale = Vector3.one;
        Vector3 slotPos = slot.transform.localPosition;
        slotPos.z = 0.0f;
        slot.transform.localPosition = slotPos;
    }

    void MoveSlotsHolderByX(float x) {
        SlotsHolder.transform.position = new Vector3(x, SlotsHolder.transform.position.y, SlotsHolder.transform.position.z);
    }

    /// <summary>
    /// Holder x moves by the gap between this object and the slot: with the scroller at 400, the
    /// slot at 520 and the holder at 100, the holder tweens to -20. slotsDragStarted disables every
    /// slot's button for the move, and lastLockedSlot is set at once, before the tween ends.
    /// </summary>
    void LockToSlot(GameObject slot) {
        slotsDragStarted();
        LeanTween.cancel(gameObject);
        float offsetX = this.transform.position.x - slot.transform.position.x;
        float currX = SlotsHolder.transform.position.x;
        LeanTween.value(this.gameObject, MoveSlotsHolderByX, currX, currX + offsetX, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(OnSlotLockComplete);
        lastLockedSlot = slot;
    }


    /// <summary>
    /// Tracks whichever collider most recently entered this object's trigger while scrolling.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col) {
        if(col.gameObject != lastEnteredSlot) {
            lastEnteredSlot = col.gameObject;
        }
    }

    IEnumerator AutoMoveToSlot(int slotIndex) {
        yield return new WaitForSeconds(0.05f);
        if(slotIndex >= 1 && slotIndex <= slotsList.Count - 2) {  //First Index and Last Index are for pads
            LockToSlot(slotsList[slotIndex]);
        }
        yield return null;
    }

    /// <summary>
    /// Stops at Count-2, the last real slot; MoveToPreviousSlot likewise stops at index 1.
    /// </summary>
    public void MoveToNextSlot() {
        int currIndex = slotsList.IndexOf(lastLockedSlot);
        if(currIndex == slotsList.Count - 2) {
            return;
        }
        LockToSlot(slotsList[currIndex + 1]);
    }

    public void MoveToPreviousSlot() {
        int currIndex = slotsList.IndexOf(lastLockedSlot);
        if(currIndex == 1) { 
            return;
        }
        LockToSlot(slotsList[currIndex - 1]);
    }

    /// <summary>
    /// Lets only the settled slot re-enable its button and allows the next drag end to snap again.
    /// </summary>
    void OnSlotLockComplete() {
        slotLockedTo(lastLockedSlot);
        Dragged = false;
    }
}
