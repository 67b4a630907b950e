/*
 * Shows a background on this object's RawImage by loading a TextAsset from Resources under
 * FolderPath and decoding its bytes into a new texture inside a coroutine. Loading starts either
 * from Initialize or at Start, using the serialized texName when preAssign is set. Before
 * LevelLoader loads a level, the texture is dropped and destroyed and the image turns black.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DynamicBackground : MonoBehaviour 
{
	public string FolderPath = "Backgrounds/MainLevel/";
	public bool preAssign;
	[HideInInspector]
	[SerializeField]
	private string texName;

    private RawImage mainBG;
    private Texture2D mainBGTex;
    private int BGx = 2;
    private int BGy = 2;
	public TextureFormat texFormat = TextureFormat.RGB24;

	void Awake()
	{
		mainBG = GetComponent<RawImage> ();
	}

	void Start()
	{
		if (preAssign) 
		{
			Initialize (texName);
		}
	}

	void OnEnable()
	{
		LevelLoader.beforeLevelLoad += HandlebeforeLevelLoad;
	}

	void OnDisable()
	{
		LevelLoader.beforeLevelLoad -= HandlebeforeLevelLoad;
	}

	void HandlebeforeLevelLoad (string level)
	{
		// The RawImage is unhooked from the texture before it is destroyed, and the black color
		// covers the now empty image.
		mainBG.texture = null;
		mainBG.color = Color.black;
		Destroy (mainBGTex);
	}

	public void Initialize(string imageName)
	{
		StartCoroutine (LoadTexture (imageName));
	}

	IEnumerator LoadTexture(string imageName)
	{
		// Resources.Load returns null when nothing exists at FolderPath plus imageName, and in
		// that case the image is left as it was.
		TextAsset textData = Resources.Load<TextAsset>(FolderPath + imageName);

		yield return null;

		if (textData != null) 
		{
			byte[] data = textData.bytes;
			yield return null;
			mainBGTex = new Texture2D(BGx, BGy, texFormat, false);
			mainBGTex.LoadImage(data);
			mainBG.texture = mainBGTex;
			// White applies no tint, so the decoded texture shows in its own colors after the
			// black set before a level load.
			mainBG.color = Color.white;
		}
	}
		
}
