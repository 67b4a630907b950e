/*
 * Drives the in-level HUD: crystal and power counters, the meteor strike button and its store
 * balance, the weapon slot bar, the enemy progress slider in normal mode, and score, XP and
 * bonus/penalty popups in survival mode. Awake registers the canvases, sets up the mode-specific
 * widgets and builds the slots, so slots exist before any handler runs. Handlers hooked in
 * OnEnable and unhooked in OnDisable react to game, spawner, resource and store events.
 * UnitSlotsList holds the free slots, and its last element is always the next one filled.
 * Coroutines update the survival score text and flush the bonus and penalty buffers on timers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Soomla.Store;
using norlavia = Soomla.Store.norlavia;
using System;
using System.Linq;
public class LevelUI : MonoBehaviour {

	/// <summary>
	/// Raised with a unit's name when its slot is handed back and re-added to the free list.
	/// </summary>
	public delegate void ReturnSelectedUnit(string unitMenuName);
	public static event ReturnSelectedUnit returnSelectedUnit;
	public Text crystalText;
	public Text powerText;
	public Text MeteorStrikeText;
	public GameObject MeteorStrikeObj;
	public GameObject GameUICanvas;
	public GameObject WorldUICanvas;
	public GameObject SlotsLeft;
	public GameObject SlotsRight;
	public Slider ProgressSlider;
	public GameObject ProgressSliderObj;

	//survival mode specific
	public GameObject sm_ScoreObj;
	public Text sm_xpText;
	public Text sm_ScoreText;
	public RectTransform FXTextCrystalPosObj;
	public RectTransform FXTextPowerPosObj;
	public GameObject BonusPenaltyHolder;

	public tk2dCamera tk2dCam;


	Button meteorStrikeButton;

	/// <summary>
	/// Target values of the last counter update, not what is on screen mid-tween; the next tween
	/// starts from here.
	/// </summary>
	int currentCP;
	int currentPP;

	/// <summary>
	/// Ids of the running counter tweens, kept so a new update can cancel the old one.
	/// </summary>
	int powerAnimID;
	int crystalsAnimID;

	string info;
	int totalEnemiesSpawned;
	int totalEnemiesToBeSpawned;

	/// <summary>
	/// Duration in seconds of each counter tween.
	/// </summary>
	float updateTime = 0.5f;

	/// <summary>
	/// Free slots only: filling removes the last entry, and returning a slot re-adds and re-sorts
	/// it.
	/// </summary>
	List<GameObject> UnitSlotsList = new List<GameObject>();

	/// <summary>
	/// Survival amounts gathered between flushes, then shown as a single popup each.
	/// </summary>
	int sm_bonusBuffer;
	int sm_penaltyBuffer;


	void Awake(){
		Singleton<GameManager>.Instance.worldUICanvas = WorldUICanvas;
		Singleton<GameManager>.Instance.gameUICanvas = GameUICanvas;
		meteorStrikeButton = MeteorStrikeObj.GetComponent<Button>();
		meteorStrikeButton.interactable = true;

		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
        {
			sm_ScoreObj.SetActive(false);
			ProgressSliderObj.SetActive(true);
			totalEnemiesSpawned = 0;
			if(CurrentGame.currentStageProps.isFixedEnemyCount)
				{
					totalEnemiesToBeSpawned = CurrentGame.currentStageProps.fixedEC;
				}
			else
				{
					totalEnemiesToBeSpawned = Singleton<GameDifficultyManager>.Instance.
									GetTotalEnemyCountForSpawnCycle(CurrentGame.currentStageProps.MaxSpawnCycles,
			             													CurrentGame.currentStageProps.EnemyCountFactorA,
			             													CurrentGame.currentStageProps.EnemyCountFactorB);
				}
			ProgressSlider.minValue = 0;
			// The maximum is one above the spawn total, so the bar is not full after the last
			// spawn; only HandlelevelWon fills it.
			ProgressSlider.maxValue = totalEnemiesToBeSpawned + 1;            
        }
        else if (CurrentGame.currentGameType == GameManager.GameType.Survival)
        {
			sm_ScoreObj.SetActive(true);
			ProgressSliderObj.SetActive(false);
        }

		LoadSlots();
	}
	
	void OnEnable()
	{
		ResourceManager.updateResources += HandleupdateResources;
		UnitSelectMenuItem.unitSelected += HandleunitSelected;
		UIUnitSlot.unitSlotReturnUnit += HandleunitSlotReturnUnit;
		EnemySpawner.enemySpawned += HandleenemySpawned;
		GameManager.letTheGameBegin += HandleletTheGameBegin;
		GameManager.loadUnitSelectMenu += HandleloadUnitSelectMenu;
		GameManager.assignWeaponsToSlots += HandleassignWeaponsToSlots;
		SpawnManager.levelWon += HandlelevelWon;
		EnemySpawner.motherShipSpawned += HandlemotherShipSpawned;
		StoreEvents.OnGoodBalanceChanged += OnGoodsBalanceChanged;
		SurvivalModeManager.scoreBonus += SurvivalModeManager_scoreBonus;
		SurvivalModeManager.scorePenalty += SurvivalModeManager_scorePenalty;
	}
	void OnDisable()
	{
		ResourceManager.updateResources -= HandleupdateResources;
		UnitSelectMenuItem.unitSelected -= HandleunitSelected;
		UIUnitSlot.unitSlotReturnUnit -= HandleunitSlotReturnUnit;
		EnemySpawner.enemySpawned -= HandleenemySpawned;
		GameManager.letTheGameBegin -= HandleletTheGameBegin;
		GameManager.loadUnitSelectMenu -= HandleloadUnitSelectMenu;
		GameManager.assignWeaponsToSlots -= HandleassignWeaponsToSlots;
		SpawnManager.levelWon -= HandlelevelWon;
		EnemySpawner.motherShipSpawned -= HandlemotherShipSpawned;
		StoreEvents.OnGoodBalanceChanged -= OnGoodsBalanceChanged;
		SurvivalModeManager.scoreBonus -= SurvivalModeManager_scoreBonus;
		SurvivalModeManager.scorePenalty -= SurvivalModeManager_scorePenalty;
		// Start subscribes this only in tutorial stages; removing a handler that was never added
		// does nothing in C#.
		SpawnManager.allEnemiesHaveBeenSpawned -= HandleallEnemiesHaveBeenSpawned;

	}

	void SurvivalModeManager_scorePenalty (int amt)
	{
		// Penalties are only summed here; SM_ShowBonusPenaltyPeriodically shows them later.
		sm_penaltyBuffer+=amt;
	}

	void SurvivalModeManager_scoreBonus (int amt)
	{
		sm_bonusBuffer+=amt;
	}


	void OnGoodsBalanceChanged(VirtualGood virtualGood, int balance, int amountAdded)
	{
		if(virtualGood.ItemId.Equals(norlavia.StoreAssets.METEOR_STRIKE_ID))
		{
			MeteorStrikeText.text = balance.ToString();
		}
	}
	/// <summary>
	/// Fills every free slot from the highest index down, so weaponNames needs at least as many
	/// entries as there are free slots. With free slots ordered "2","1","0", weaponNames[2] goes to
	/// slot "0" and weaponNames[0] goes to slot "2". The callback runs once, after all slots are
	/// filled.
	/// </summary>
	void HandleassignWeaponsToSlots (List<string> weaponNames, Action callback)
	{
		for (int i = UnitSlotsList.Count -1; i >= 0; i--) {
			AssignSlotWithWeapon(weaponNames[i],(slot)=>{
			});
		}
		callback();
	}
	void HandleloadUnitSelectMenu ()
	{
		StartCoroutine(OpenUnitSelectMenu());
	}
	void HandlemotherShipSpawned (GameObject arg1, EnemySpawner arg2)
	{
		Singleton<UISystem>.Instance.ShowGenericUINotification("Warning! MotherShip Approaching!",2f, UISystem.NotificationLocation.Top);	
	}
	void HandlelevelWon ()
	{
		// Filling to maxValue, one above the spawn total, marks completion.
		ProgressSlider.value = ProgressSlider.maxValue;
	}
	void HandleenemySpawned (GameObject enemy, EnemySpawner es)
	{
		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
        {
			// Only normal mode counts spawns. Survival hides the slider.
			totalEnemiesSpawned = totalEnemiesSpawned+1;
			ProgressSlider.value = totalEnemiesSpawned;
			ShowInfoText();
        }
	}
	void HandleletTheGameBegin ()
	{
		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
		{
			ProgressSlider.value = totalEnemiesSpawned;
		}
		else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
		{
			StartCoroutine(StartScoreUpdate());
		}
	}
	void HandleunitSlotReturnUnit (GameObject slot, string unitName)
	{
		// The check keeps a slot that is already free from being added twice. Sorting by name in
		// descending order puts the lowest-named slot last, so it is filled next.
		if(!UnitSlotsList.Contains(slot))
		{	
			UnitSlotsList.Add(slot);
			UnitSlotsList = UnitSlotsList.OrderByDescending(d=>d.name).ToList();
			returnSelectedUnit(unitName);
		}
	}
	void HandleunitSelected (GameObject unit, Action<GameObject> callback)
	{
		AssignSlotWithWeapon(unit.name, callback);
	}

	#region RESOURCE UPDATE

	/// <summary>
	/// Each update cancels the running tween and starts a new one from the previous target.
	/// Example: a tween from 100 to 150 is halfway at 125 when 200 arrives. The text jumps to 150
	/// and tweens to 200.
	/// </summary>
	void HandleupdateResources (ResourceManager.ResourceType resType)
	{
		if(resType == ResourceManager.ResourceType.Crystal)
		{
			int crystal = Singleton<ResourceManager>.Instance.CP;
			LeanTween.cancel(gameObject,crystalsAnimID);
			crystalsAnimID = LeanTween.value(gameObject,UpdateCrystalText, currentCP,crystal, updateTime).id;
			currentCP = crystal;
		}
		else if(resType == ResourceManager.ResourceType.Power)
		{
			int power =  Singleton<ResourceManager>.Instance.PP;
			LeanTween.cancel(gameObject,powerAnimID);
			powerAnimID = LeanTween.value(gameObject,UpdatePowerText,currentPP,power,updateTime).id;
			currentPP = power;
		}
	}
	#endregion

	void HandleallEnemiesHaveBeenSpawned ()
	{
		// Runs once: the handler unhooks itself before showing the button.
		SpawnManager.allEnemiesHaveBeenSpawned -= HandleallEnemiesHaveBeenSpawned;

		// The 0 to 1 tween only serves as a 3-second timer before the button and the 4-second
		// tutorial hand appear.
		LeanTween.value(gameObject,0,1,3f).setOnComplete(()=>{
			MeteorStrikeObj.SetActive(true);
			Singleton<UITutorialSystem>.Instance.ShowTutorialHand(MeteorStrikeObj,UITutorialSystem.HandType.Click,4f);
		});
	
	}


	void Start () {

		// Drops any tweens already on this object before the counters are seeded from
		// ResourceManager.
		LeanTween.cancel(gameObject);
		currentPP = Singleton<ResourceManager>.Instance.PP;
		currentCP = Singleton<ResourceManager>.Instance.CP;

		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
        {
			     if(CurrentGame.currentStageProps.isMeteorStrikeAvailable)
			     {
				     MeteorStrikeObj.SetActive(true);
			     }
			     else
			     {
				     MeteorStrikeObj.SetActive(false);
			     }

			// Tutorial stages hide the meteor button until every enemy has spawned.
			if(CurrentGame.currentStage.isTutorial && CurrentGame.currentStageProps.isMeteorStrikeAvailable)
			{
				MeteorStrikeObj.SetActive(false);
				SpawnManager.allEnemiesHaveBeenSpawned += HandleallEnemiesHaveBeenSpawned;
			}
        }
        else if(CurrentGame.currentGameType == GameManager.GameType.Survival)
        {
			StartCoroutine(SM_ShowBonusPenaltyPeriodically());
        }

		UpdateCrystalText(currentCP);
		UpdatePowerText(currentPP);
		UpdateMeteorStrikeBalance();
		AdjustCamForLatestDisplay();
	}
	

	void AdjustCamForLatestDisplay()
	{
		// Exact float compare, e.g. 2160/1080 gives 2.0 and triggers stretch-to-fit.
		if((float)Screen.width/Screen.height == 2f)
		{
			Debug.Log("18:9 scale adjusting");
			tk2dCam.CurrentResolutionOverride.autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.StretchToFit;
		}
	}

	/// <summary>
	/// Takes the last free slot, initializes it with the weapon, hands it to the callback, then
	/// removes it. An empty list makes the index -1 and throws.
	/// </summary>
	void AssignSlotWithWeapon(string weaponName, Action<GameObject> callback)
	{
		UnitSlotsList[UnitSlotsList.Count-1].GetComponent<UIUnitSlot>().Initialize(weaponName);
		callback(UnitSlotsList[UnitSlotsList.Count-1]);
		UnitSlotsList.RemoveAt(UnitSlotsList.Count-1);
	}
	void ShowInfoText()
	{
		info = GetFormattedProgressText();
		// An empty message means this spawn count has no announcement.
		if(!info.Equals(string.Empty))
		{
			ShowTextFX(info);
		}
	}

	void ShowTextFX(string info)
	{
		Singleton<UISystem>.Instance.ShowFXText3D(info,Vector3.zero,Color.white,2.5f,55);
	}

	void SM_ShowBonus(int amt)
	{
		// Passing the whole buffer resets it to 0. The clamp stops a negative total from carrying
		// over. Example: bonuses of 10, 5 and 5 within one second show as a single "+20".
		sm_bonusBuffer-=amt;
		if(sm_bonusBuffer<0)
		{
			sm_bonusBuffer = 0;
		}
		// Nothing is shown when the flushed amount is 0 or less.
		if(amt>0)
		{
			GameObject go = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI,"UIText");
			go.GetComponent<UIText>().Initialize("+"+amt,40,Color.green,true);
			go.transform.SetParent(BonusPenaltyHolder.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
	}

	void SM_ShowPenalty(int amt)
	{
		// Works like SM_ShowBonus but shows a red "-" popup.
		sm_penaltyBuffer-=amt;
		if(sm_penaltyBuffer<0)
		{
			sm_penaltyBuffer=0;
		}
		if(amt>0)
		{
			GameObject go = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI,"UIText");
			go.GetComponent<UIText>().Initialize("-"+amt,40,Color.red,true);
			go.transform.SetParent(BonusPenaltyHolder.transform);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Runs for the object's lifetime: the bonus flushes after 1s, then the penalty 0.5s later, so
	/// the two popups are staggered.
	/// </summary>
	IEnumerator SM_ShowBonusPenaltyPeriodically()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			SM_ShowBonus(sm_bonusBuffer);
			yield return new WaitForSeconds(0.5f);
			SM_ShowPenalty(sm_penaltyBuffer);
		}
	}

	string GetFormattedProgressText()
	{
		string formattedMessage = string.Empty;
		
		int remainingEnemies = totalEnemiesToBeSpawned - totalEnemiesSpawned;

		// The first spawn takes priority over all other messages. Example with 30 to spawn: 20
		// remaining gives "Another 20 Enemies left", 10 or 5 remaining gives "Last 10/5 Enemies",
		// 0 gives "Destroy the remaining Enemies!", and 13 gives an empty string.
		if(totalEnemiesSpawned == 1)
		{
			formattedMessage = "Enemy Spaceships Approaching!";
		}
		else if(remainingEnemies==0)
		{
			formattedMessage = "Destroy the remaining Enemies!"; 
		}
		else if(remainingEnemies <=10 && remainingEnemies%5 ==0)
		{
			formattedMessage = "Last " + remainingEnemies + " Enemies";
		}
		else if(remainingEnemies%10 ==0)
		{
			formattedMessage = "Another " + remainingEnemies + " Enemies left";

		}
		
		return formattedMessage;
	}

	void LoadSlots()
	{
		int unitCounter = 0;
		// Survival mode replaces the default of 2 with the difficulty's slotCount.
		int maxWeapon = 2;

		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
		{
			maxWeapon = CurrentGame.currentStageProps.MaxWeapons;
		}
        else
        {
			SurvivalModeParams sp = Singleton<SurvivalModeManager>.Instance.GetParamsForDifficulty(CurrentGame.currentDifficultyChosen);
			maxWeapon = sp.slotCount;
        }

		// Integer division puts the smaller half on the left. Example with 5 slots: the left side
		// gets "0","1" and the right side gets "2","3","4". Reversing the list then gives
		// [4,3,2,1,0], so slot "0" is filled first.
		for(int i = 0; i<maxWeapon/2;i++)
		{
			GameObject slot = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI,"UnitSlot");
			slot.transform.SetParent(SlotsLeft.transform);
			slot.name = unitCounter.ToString();
			slot.transform.localScale = Vector3.one;
			UnitSlotsList.Add(slot);
			unitCounter++;
		}
		for(int i=unitCounter; i<maxWeapon; i++)
		{
			GameObject slot = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI,"UnitSlot");
			slot.transform.SetParent(SlotsRight.transform);
			slot.name = i.ToString();
			slot.transform.localScale = Vector3.one;
			UnitSlotsList.Add(slot);
		}
		UnitSlotsList.Reverse();
	}
	IEnumerator OpenUnitSelectMenu()
	{
		yield return new WaitForSeconds(1f);
		GameObject UnitSelectMenu = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI,"UnitSelectMenu");
		// The menu receives the number of slots still free, after a 1s delay.
		UnitSelectMenu.GetComponent<UnitSelectMenu>().OpenUnitSelectMenu(UnitSlotsList.Count);
		yield return null;
	}

	/// <summary>
	/// Polls SurvivalModeManager once a second instead of reacting to events.
	/// </summary>
	IEnumerator StartScoreUpdate()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			sm_ScoreText.text = Singleton<SurvivalModeManager>.Instance.TotalScore.ToString();
			sm_xpText.text = Singleton<SurvivalModeManager>.Instance.XPBuffer.ToString();
		}
	}

	#region UPDATES
	void UpdateCrystalText(float val)
	{
		// Rounding up makes a tween value of 124.3 display as 125.
		val = Mathf.CeilToInt(val);
		crystalText.text = val.ToString();
	}
	void UpdatePowerText(float val)
	{
		val = Mathf.CeilToInt(val);
		powerText.text = val.ToString();
	}
	#endregion
	#region UI BTNS

	public void CallMeteorStrike()
	{
		// The game stays paused while the popup is open, and any answer unpauses it. On success
		// the button stays disabled for 10 seconds.
		Singleton<GameManager>.Instance.PauseGameWithoutMenu();
		Singleton<UISystem>.Instance.OpenPopUpConfirm("Call Meteor Strike?","Meteor Strike",(isConfirm)=>{
			Singleton<GameManager>.Instance.UnPauseGame();
			if(isConfirm)
			{
				Singleton<GameManager>.Instance.CallMeteorStrike((isSuccess)=>{
					if(isSuccess)
					{
						meteorStrikeButton.interactable = false;
						StartCoroutine(AutoEnableMeteorStrike());
					}
				});
			}
		},"meteor_strike");
	}

	IEnumerator AutoEnableMeteorStrike()
	{
		yield return new WaitForSeconds(10);
		meteorStrikeButton.interactable = true;
	}

	void UpdateMeteorStrikeBalance()
	{
		// Seeds the balance once. OnGoodsBalanceChanged keeps it current afterwards.
		MeteorStrikeText.text = StoreInventory.GetItemBalance(norlavia.StoreAssets.METEOR_STRIKE_ID).ToString();
	}

	public void OpenPauseMenu()
	{
		Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI,"PauseMenu");
	}
	#endregion


}
