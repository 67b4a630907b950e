/*
 * Shows the given failure message in the assigned UI text element.
 */
using UnityEngine;


public class LevelFailedMenu : MonoBehaviour {

	public UnityEngine.UI.Text LevelFailedInfoText;

	public void Initialize(string levelFailedInfo){
		LevelFailedInfoText.text = levelFailedInfo;
	}

}
