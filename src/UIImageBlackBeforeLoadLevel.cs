/*
 * Turns its image black when LevelLoader announces a level load, and restores the colour captured
 * in Awake once the load finishes. It listens for these events only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageBlackBeforeLoadLevel : MonoBehaviour {

	public RawImage image;
	Color defColor;

	void Awake()
	{
		defColor = image.color;
	}

	void OnEnable()
	{
		LevelLoader.beforeLevelLoad += HandlebeforeLevelLoad;
		LevelLoader.afterLevelLoad += LevelLoader_afterLevelLoad;
    }
	void OnDisable()
	{
		LevelLoader.beforeLevelLoad -= HandlebeforeLevelLoad;
		LevelLoader.afterLevelLoad -= LevelLoader_afterLevelLoad;
	}

	void LevelLoader_afterLevelLoad (string level)
	{
		image.color = defColor;
	}

	void HandlebeforeLevelLoad (string level)
	{
		image.color = Color.black;
	}
}
