/*
 * On a click, looks for a collider on the UI mask at the pointer's world position. If none is
 * found it clears the selected unit, and it resets the unit slot event either way.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UITouchListener : MonoBehaviour,IPointerClickHandler{

	GameManager gameManager;

	void Start(){
		gameManager = Singleton<GameManager>.Instance;
	}

	public void OnPointerClick(PointerEventData data){

		Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(data.position),gameManager.constants.UIMask);
		
		if(hit == null){
			gameManager.constants.ReturnSelectedUnitObject();
		}

		gameManager.ResetUnitSlotEvent();
	}

}
