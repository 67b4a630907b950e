/*
 * Notification row that sets the message and an icon from SpritesManager, using the
 * UIExclamationMark icon when no icon name is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInfoNotification : MonoBehaviour {

	public Text infoText;
	public Image icon;

	public void Initialize(string info)
	{
		infoText.text = info;
		icon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor ("UIExclamationMark");
	}

	public void Initialize(string info,string iconName)
	{
		infoText.text = info;
		icon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor (iconName);
	}
}
