/*
 * Pooled tutorial hand that plays a gesture animation and then removes itself. Initialize stores
 * the gesture type and the end callback, sets the matching Animator bool and starts a timer. After
 * lifeTime seconds the callback runs once and the hand goes back to GeneralPool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITutorialHand : MonoBehaviour {
	
	public UITutorialSystem.HandType handType;
	public Animator anim;
	public bool isPreInit = false;

	System.Action callback;
	
	public void Initialize(GameObject target, UITutorialSystem.HandType type, float lifeTime, System.Action endLifeCallBack)
	{
		handType = type;
		callback = endLifeCallBack;
		DecideAnimType ();
		StartCoroutine (AutoEnd (lifeTime));
	}
	
	void DecideAnimType()
	{
		switch (handType) {
		case UITutorialSystem.HandType.Click:
			DisableAllAnim();
			anim.SetBool("Click",true);
			break;
		case UITutorialSystem.HandType.SwipeUp:
			DisableAllAnim();
			anim.SetBool("swipeUp",true);
			break;
		case UITutorialSystem.HandType.SwipeDown:
			DisableAllAnim();
			anim.SetBool("swipeDown",true);
			break;
		case UITutorialSystem.HandType.SwipeRight:
			DisableAllAnim();
			anim.SetBool("swipeRight",true);
			break;
		case UITutorialSystem.HandType.SwipeLeft:
			DisableAllAnim();
			anim.SetBool("swipeLeft",true);
			break;
		}
	}
	
	/// <summary>
	/// Only the Click bool is cleared here, before each case sets its own bool.
	/// </summary>
	void DisableAllAnim()
	{
		anim.SetBool("Click",false);
	}
	
	IEnumerator AutoEnd(float secs)
	{
		yield return new WaitForSeconds (secs);
		// The end callback is called without a null check, so Initialize must be given a non-null
		// one.
		callback ();
		callback = null;
		Singleton<GeneralPool> .Instance.returnItemToPool (gameObject);
	}
}
