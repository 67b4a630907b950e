/*
 * Fades a loading overlay in, then runs a callback; hiding fades it out and deactivates the
 * object.
 */
using UnityEngine;

public class LevelLoading : MonoBehaviour {
	
	public CanvasGroup cg;
	
	public void ShowLoading (System.Action callBack) {
		cg.alpha = 0.0f;
		gameObject.SetActive (true);
		LeanTween.value (gameObject, (float val) => {
			cg.alpha = val;
		}, cg.alpha, 1f, 0.2f).setOnComplete (() => {
			callBack();	
		});
	}

	public void HideLoading(){
		// Stops an unfinished fade-in so two tweens don't both drive alpha.
		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, (float val) => {
			cg.alpha = val;
		}, cg.alpha, 0f, 0.6f).setOnComplete (() => {
			gameObject.SetActive (false);
		});
	}
}
