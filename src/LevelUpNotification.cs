/*
 * Shows a short level-up notice that lists the unlock texts separated by commas. On request, it
 * asks ProgressionManager to raise the level-up event for the stored level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelUpNotification : MonoBehaviour {

	public Text LevelText;
	public Text UnlocksText;

	int level;

	public void Initialize(int level, Dictionary<string, string> unlocks){
		this.level = level;
		LevelText.text = "Level " + level;
		UnlocksText.text = string.Join(", ", new List<string>(unlocks.Values).ToArray());
	}

	public void ShowLevelUpDetails(){
		Singleton<ProgressionManager>.Instance.LevelUpEvent(level);
	}
}
