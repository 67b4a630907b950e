/*
 * One planet entry in the survival-mode planet list, showing the planet's name and a lock marker.
 * Tapping an unlocked entry raises the static planetSelected. Every enabled entry receives that
 * event and lights only its own indicator, so one entry is highlighted at a time. A locked entry
 * opens a pop-up instead. SMReset or a pool reset clears the highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class SM_Planet : MonoBehaviour, IReset {

	public static event System.Action<MyUniverse.Planets> planetSelected;

	public Text PlanetNameText;
	public GameObject LockObject;
	public Image SelectIndicator;

	MyUniverse.Planets planet;
	bool isLocked;

	void OnEnable(){
		SurvivalModeSelect.SMReset += SurvivalModeSelect_SMReset;
		// The entry listens to its own static event, which is how it learns that another entry was
		// chosen.
		planetSelected += HandleplanetSelected;
	}

	void OnDisable(){
		SurvivalModeSelect.SMReset -= SurvivalModeSelect_SMReset;
		planetSelected -= HandleplanetSelected;
	}

	void SurvivalModeSelect_SMReset(){
		SelectIndicator.enabled = false;
	}

	void HandleplanetSelected(MyUniverse.Planets selectedPlanet){
		SelectIndicator.enabled = (selectedPlanet == planet);
	}

	public void Initialize(MyUniverse.Planets planet){
		this.planet = planet;
		PlanetNameText.text = MyUniverse.PlanetTagValues[(int)planet];
		// Read once here; a later unlock shows only after the entry is initialized again.
		isLocked = !Singleton<GameDataManager>.Instance.GetPlanetUnLockStatus(MyUniverse.PlanetTagValues[(int)planet]);
		LockObject.SetActive(isLocked);
		SelectIndicator.enabled = false;
	}

	public void SelectPlanet(){
		if(!isLocked){
			if(planetSelected != null){
				planetSelected(planet);
			}
		}else{
			Singleton<UISystem>.Instance.OpenPopUpInfo("Unlock this planet first!");
		}
	}

	public void ResetToDefaults(){
		SelectIndicator.enabled = false;
	}
}
