/*
 * Rebroadcasts UI drags through the static uiSwipe event, passing the current pointer position,
 * the press position saved at drag start, and the frame delta.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITouchControl : MonoBehaviour,IBeginDragHandler,IDragHandler{
	
	public delegate void UISwipe(Vector2 swipeValue, Vector2 startPos, Vector2 delta);
	public static event UISwipe uiSwipe;

	Vector2 startSwipe;
	Vector2 lastSwipePos;

	public void OnBeginDrag(PointerEventData data){
		startSwipe = data.pressPosition;
	}

	public void OnDrag(PointerEventData data){
		// When nothing is subscribed, the drag is dropped.
		if(uiSwipe != null){
			uiSwipe(data.position,startSwipe,data.delta);
		}
	}
}
