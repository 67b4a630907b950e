/*
 * Parameter bar that takes its range, icon, name and colour from the parameter ID, then animates
 * the slider from 0 up to the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParamSlider : MonoBehaviour {

	public Slider slider;
	public Image icon;
	public Image sliderBarImage;
	public Text paramName;
	public Text currUpgLevelMult;

	/// <summary>
	/// Length of the fill animation in seconds.
	/// </summary>
	int slideTime = 1;
	public void Initialize(string paramID, float minValue, float maxValue, float currValue, string name, string currUpgText="")
	{
		slider.minValue = minValue;
		slider.maxValue = maxValue;
		icon.sprite = Singleton<SpritesManager>.Instance.GetUIIconFor (paramID);
		paramName.text = name;
		currUpgLevelMult.text = currUpgText;
		sliderBarImage.color = Singleton<GameManager>.Instance.GetWeaponParameterColor (paramID);
		// Stops any fill still running on this object, so a quick second Initialize does not leave
		// two tweens writing to the slider.
		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, (float val)=>{
			slider.value = val;
		}, 0f, currValue, slideTime).setEase (LeanTweenType.easeOutQuint);
	}
}
