/*
 * Binds the music and effects sliders and a master sound toggle to the shared audio mixer. On
 * enable the sliders read the mixer's current volumes and the toggle reads the saved preference.
 * Slider and toggle callbacks write straight to the mixer. CloseMenu saves the values to
 * PlayerPrefs before returning the panel to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class UISettings : MonoBehaviour {

	public Slider musicControl;
	public Slider soundEffectControl;
	public Toggle soundToggle;
	public string appVersion;
	public Text appVersionText;

	bool listen;
	AudioMixer masterMixer;

	void Awake(){
		masterMixer = Singleton<AudioManager>.Instance.masterMixer;
	}

	void Start(){
		if(appVersionText != null){
			appVersionText.text = appVersion;
		}
	}

	void OnEnable(){
		InitSound();
	}

	void InitSound(){

		float vol;

		masterMixer.GetFloat("musicVol", out vol);
		musicControl.value = vol;

		masterMixer.GetFloat("sfxVol", out vol);
		soundEffectControl.value = vol;

		// Defaults to 1, so sound starts on when nothing is saved.
		int tog = PlayerPrefs.GetInt("MasterAudioToggle", 1);
		soundToggle.isOn = (tog == 1) ? true : false;
	}

	public void SetMusicVolume(float vol){

		// A value of exactly -25 is written as -80 instead; for example -25 becomes -80, while -10
		// stays -10.
		if(vol == -25f){
			masterMixer.SetFloat("musicVol", -80f);
		}else{
			masterMixer.SetFloat("musicVol", vol);
		}
	}

	public void SetSoundEffectsVolume(float vol){
		
		if(vol == -25f){
			masterMixer.SetFloat("sfxVol", -80f);
		}else{
			masterMixer.SetFloat("sfxVol", vol);	
		}
	}

	public void SetSoundOnOff(Toggle tg){
		if(tg.isOn){
			masterMixer.SetFloat("masterVol", 0f);
		}else{
			masterMixer.SetFloat("masterVol", -80f);
		}
	}

	public void CloseMenu(){
		SaveAudioSettings();
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	public void SaveAudioSettings(){

		// These keys differ from the mixer parameter names; of the saved values, this class reads
		// back only MasterAudioToggle.
		PlayerPrefs.SetFloat("MusicVolume", musicControl.value);
		PlayerPrefs.SetFloat("SFXVolume", soundEffectControl.value);
		
		int on = soundToggle.isOn ? 1 : 0;
		PlayerPrefs.SetInt("MasterAudioToggle", on);
	}
}
