using UnityEngine;
using System.Collections;

public class UILogoSplash : MonoBehaviour {

	public GameObject Logo;
	// Use this for initialization
	void Start () {
		StartCoroutine (LoadGame ());
	}

	IEnumerator LoadGame()
	{
		yield return new WaitForSeconds (0.5f);
		LeanTween.init ();

		/// LOAD main menu level
		UnityEngine.SceneManagement.SceneManager.LoadScene (1);	
	}
}
