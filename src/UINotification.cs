/*
 * Returns a pooled notification to GeneralPool defaultLifeTime seconds after it is enabled.
 * CloseNotificationAfterSeconds replaces the running timer and counts from the call: asking for 5
 * seconds one second in closes it 6 seconds after enabling.
 */
using UnityEngine;
using System.Collections;

public class UINotification : MonoBehaviour {

	public float defaultLifeTime = 3f;

	Coroutine closeRoutine;

	void OnEnable(){
		closeRoutine = StartCoroutine(CloseAfter(defaultLifeTime));
	}

	public void CloseNotificationAfterSeconds(float sec){
		StopCoroutine(closeRoutine);
		closeRoutine = StartCoroutine(CloseAfter(sec));
	}

	IEnumerator CloseAfter(float sec){
		yield return new WaitForSeconds(sec);
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}
}
