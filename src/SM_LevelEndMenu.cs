/*
 * Menu for the end of a survival session. Instead of level rewards, it shows the session score and
 * grants and shows the session's rewards, without marking a level complete.
 */
using UnityEngine;

public class SM_LevelEndMenu : LevelWonMenu {

	public UnityEngine.UI.Text ScoreText;

	protected override void GiveRewards(){
		ScoreText.text = Singleton<SurvivalModeManager>.Instance.GetCurrentSessionScore().ToString();
		rewards = Singleton<SurvivalModeManager>.Instance.GetRewardsForCurrentSession();
		Singleton<SurvivalModeManager>.Instance.GiveRewardsForCurrentSession();
		ShowRewards();
	}
}
