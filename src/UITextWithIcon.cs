/*
 * Pooled icon-and-label entry that opens a popup with its info text when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextWithIcon : MonoBehaviour, IReset {

	public Image icon;
	public Text descr;
	string information;

	public void Initialize(string iconName, string description, Color descriptionColor, string info){
		icon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor(iconName);
		descr.text = description;
		descr.color = descriptionColor;
		this.information = info;
	}

	public void OnClick(){
		Singleton<UISystem>.Instance.OpenPopUpInfo(information);
	}

	/// <summary>
	/// Text and info are left as they are; the next Initialize overwrites them.
	/// </summary>
	public void ResetToDefaults(){
		icon.sprite = null;
		descr.color = Color.white;
	}

}
