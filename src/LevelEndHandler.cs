/*
 * Waits for a level win or loss, then shows the matching end menu once every dropped pickup has
 * been collected. Dropped pickups are tracked in levelEndWaitingBlockers, and the end coroutine
 * checks that list once a second. The menu itself appears only in the StopMusic callback, after
 * the music has stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelEndHandler : MonoBehaviour {
	
	private bool endMenuReady;
	
	private GameObject endMenu;

	private bool won;

	private string levelFailedInfo;

	private List<GameObject> levelEndWaitingBlockers = new List<GameObject>();

	void OnEnable(){
		SpawnManager.levelWon += HandlelevelWon;
		PickUp.pickupDropped += HandlepickupDropped;
		PickUp.pickupTaken += HandlepickupTaken;
		GameManager.levelFailed +=HandlelevelFailed;
	}
	
	void OnDisable(){
		SpawnManager.levelWon -= HandlelevelWon;
		PickUp.pickupDropped -= HandlepickupDropped;
		PickUp.pickupTaken -= HandlepickupTaken;
		GameManager.levelFailed -=HandlelevelFailed;
	}

	private void HandlepickupDropped(GameObject pickup){
		// Each dropped pickup holds back the end menu until pickupTaken removes it.
		levelEndWaitingBlockers.Add(pickup);
	}

	private void HandlepickupTaken(GameObject pickup){
		if(levelEndWaitingBlockers.Contains(pickup)){
			levelEndWaitingBlockers.Remove(pickup);
		}
	}
	
	void HandlelevelFailed(string levelEndInfo){
		won=false;
		// The loss text is stored because the failed menu is built later, after blockers clear and
		// the music stops; the lost-level statistic is logged only for Normal games.
		levelFailedInfo = levelEndInfo;
		StartCoroutine(WaitForBlockersAndLoadMenu());
		if(CurrentGame.currentGameType == GameManager.GameType.Normal){
			Singleton<GameStatistics>.Instance.LogLevelLostStat(CurrentGame.currentDifficultyChosen);
		}
	}
	
	private void HandlelevelWon(){
		// The won flag ignores repeat win events, so only one end coroutine starts per win.
		if(!won){
			won=true;
			StartCoroutine(WaitForBlockersAndLoadMenu());
		}
	}	
	
	private void LoadLevelFailedMenu(){
		Singleton<AudioManager>.Instance.StopMusic(() => {
			Singleton<AudioManager>.Instance.PlayAudioClip("level_lost", 0.25f);
			// Normal games show LevelFailedMenu with the stored text, and Survival games show
			// SM_LevelEndMenu; other game types only play the sound.
			if(CurrentGame.currentGameType == GameManager.GameType.Normal){
				GameObject tmp = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "LevelFailedMenu");
				tmp.GetComponent<LevelFailedMenu>().Initialize(levelFailedInfo);
			}else if(CurrentGame.currentGameType == GameManager.GameType.Survival){
				Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "SM_LevelEndMenu");
			}
			return;
		});
	}
	
	private void LoadLevelWonMenu(){
		Singleton<AudioManager>.Instance.StopMusic(() => {
			Singleton<AudioManager>.Instance.PlayAudioClip("level_won", 0.25f);
			Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "LevelWonMenu");
			return;
		});
	}
	
	private IEnumerator WaitForBlockersAndLoadMenu(){	
		while(levelEndWaitingBlockers.Count > 0){
			yield return new WaitForSeconds(1);
		}

		if(won){
			LoadLevelWonMenu();
		}
		else{
			LoadLevelFailedMenu();
		}
	}
}
