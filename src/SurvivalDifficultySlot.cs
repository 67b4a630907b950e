/*
 * One selectable difficulty card on the survival setup screen. At Start it shows the bonuses and
 * level requirement for its DiffLevel and locks itself when the player's level is too low.
 * Pressing it either raises the static difficultySelected event or shows a popup.
 * SurvivalModeSelect's SMReset event hides its highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivalDifficultySlot : MonoBehaviour
{
	public delegate void SurvivalModeSelectEvent(DifficultyLevel.name diffLevel);

	public static event SurvivalModeSelectEvent difficultySelected;
	
	public GameObject LockObject;


	public DifficultyLevel.name DiffLevel;
	public Text XPBonus;
	public Text CoinBonus;
	public Text XPLevelReq;

	public GameObject XPLevelReObj;

	public Image SelectIndicator;

	/// <summary>
	/// Set only by LockIt and UnlockIt, and read by LoadDifficulty to choose between raising the
	/// event and showing the popup.
	/// </summary>
	bool isLocked;

	void OnEnable()
	{
		SurvivalModeSelect.SMReset += SurvivalModeSelect_SMReset;
	}
	void OnDisable()
	{
		SurvivalModeSelect.SMReset -= SurvivalModeSelect_SMReset;
	}
	void SurvivalModeSelect_SMReset ()
	{
		SelectIndicator.enabled=false;
	}
	// Use this for initialization
	void Start () {
		/// Init things
		SelectIndicator.enabled=false;
		LoadDetails();
	}

	void LoadDetails()
	{
		// Clears any lock first, so CheckLock decides the final state from the fresh parameters.
		UnlockIt ();

		SurvivalModeParams p = Singleton<SurvivalModeManager>.Instance.GetParamsForDifficulty (DiffLevel);

		// With an xpBonus of 10 the label reads +10%.
		XPBonus.text = "+"+p.xpBonus+"%";
		CoinBonus.text = "+"+p.coinBonus+"%";
		XPLevelReq.text = (string.Empty+p.xpLevelReq);
		CheckLock (p);
	}

	void CheckLock(SurvivalModeParams p)
	{
		// Equal counts as enough: at level 5 with an xpLevelReq of 5 the card unlocks.
		if (Singleton<ProgressionManager>.Instance.CurrLevel >= p.xpLevelReq) {
			UnlockIt();
		} else {
			LockIt();
		}
	}
	void LockIt()
	{
		isLocked = true;
		LockObject.SetActive (true);
		XPLevelReObj.SetActive (true);
	}
	void UnlockIt()
	{
		isLocked = false;
		LockObject.SetActive (false);
		XPLevelReObj.SetActive (false);
	}
	public void LoadDifficulty()
	{
		if (!isLocked) {
			SelectIndicator.enabled=true;
			if(difficultySelected != null)
				difficultySelected.Invoke(DiffLevel);
		} else {
			Singleton<UISystem>.Instance.OpenPopUpInfo("Not enough XP!");
		}
	}
}
