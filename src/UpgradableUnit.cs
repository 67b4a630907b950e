/*
 * Sets a unit's upgrade level each time it is enabled, feeds that level's multiplier and icon to
 * sibling components, and shows the visual object for the level. It also keeps a countdown in
 * seconds for each upgrade name. Awake fills that table with zeros, Upgrade starts a coroutine
 * that counts an entry down, and ResetToDefaults zeroes it again. While enabled, it listens for
 * the sell event and calls KillIt(false) on its own unit when that unit is sold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UpgradableUnit : MonoBehaviour, IReset
{
	public GameObject parentUnit;
	public GameObject CurrLevelIcon;

	public GameObject DefaultLevelObject;//lvls, 1,2
	public GameObject VisualUpgrade1Object;//lvls 3,4
	public GameObject VisualUpgrade2Object;//lvls 5

	UpgradeChain.UnitUpgradeLevel currLevel;
	UnitParameters unitParamsScript;
	SpriteRenderer currLevelIconSprite;
	GameObject currentCoreObject;
	List<string> upgradesList;
	Dictionary<string, int> upgradesDurationDict = new Dictionary<string, int>();

	private void Awake ()
	{
		unitParamsScript = GetComponent<UnitParameters>();
		currLevelIconSprite = CurrLevelIcon.GetComponent<SpriteRenderer>();
		// Falls back to this object when no parent is assigned.
		if(parentUnit == null)
			parentUnit = gameObject;
		
		// Strips "(Clone)" so instantiated units share one name for the upgrade lookup and the
		// saved level.
		parentUnit.name = parentUnit.name.Replace("(Clone)", string.Empty);
		upgradesList = UnitDetails.Instance.GetAllUpgradesFor(parentUnit.name);
		LoadUpgradeDurationDetails();
	}

	void OnEnable ()
	{
		UpgradeMenu.sellUnit += HandlesellUnit;
		Initialize();
	}

	void OnDisable ()
	{
		UpgradeMenu.sellUnit -= HandlesellUnit;
	}

	void HandlesellUnit (GameObject unit)
	{
		if(unit == parentUnit)
		{
			DefenseUnit du = unit.GetComponent<ObjectData>().GetMonoOfType<DefenseUnit>() as DefenseUnit;
			du.KillIt(false);
		}
	}

	void Initialize ()
	{
		// When the stage props have MWFU set, the saved level is ignored and the unit starts at
		// level five.
		if(CurrentGame.currentStageProps != null && CurrentGame.currentStageProps.MWFU)
		{
			currLevel = UpgradeChain.UnitUpgradeLevel.five;
		}
		else
		{
			currLevel = GameDataManager.Instance.GetUnitUpgradeLevel(parentUnit.name);
		}
		unitParamsScript.Initialize(currLevel, GameManager.Instance.GetMultiplierForUpgradeLevel(currLevel));
		currLevelIconSprite.sprite = GameManager.Instance.GetIconForUpgradeLevel(currLevel);
		
		ProcessUpgradeLevelVisual(currLevel);
	}

	void LoadUpgradeDurationDetails ()
	{
		for(int i=0;i<upgradesList.Count; i++)
		{
			upgradesDurationDict.Add(upgradesList[i], 0);
		}
	}

	void ResetUpgradeDurationDetails ()
	{
		// Counts over the dictionary but indexes upgradesList; the two stay the same size because
		// the dictionary was built from that list.
		for(int i=0;i<upgradesDurationDict.Count;i++)
		{
			upgradesDurationDict[upgradesList[i]] = 0;
		}
	}

	void ProcessUpgradeLevelVisual (UpgradeChain.UnitUpgradeLevel level)
	{
		DisableAllVisualUpgradeObjects();
		switch (level)
		{
			case UpgradeChain.UnitUpgradeLevel.one:
				DefaultLevelObject.SetActive(true);
				DefaultLevelObject.GetComponent<IInitialize>().Initialize();
				break;
			case UpgradeChain.UnitUpgradeLevel.two:
				DefaultLevelObject.SetActive(true);
				DefaultLevelObject.GetComponent<IInitialize>().Initialize();
			break;
			case UpgradeChain.UnitUpgradeLevel.three:
				VisualUpgrade1Object.SetActive(true);
				VisualUpgrade1Object.GetComponent<IInitialize>().Initialize();
				break;
			case UpgradeChain.UnitUpgradeLevel.four:
				VisualUpgrade1Object.SetActive(true);
				VisualUpgrade1Object.GetComponent<IInitialize>().Initialize();
				break;
			case UpgradeChain.UnitUpgradeLevel.five:
				VisualUpgrade2Object.SetActive(true);
				VisualUpgrade2Object.GetComponent<IInitialize>().Initialize();
				break;
		}
	}

	public void DisableAllVisualUpgradeObjects ()
	{
		DefaultLevelObject.SetActive(false);
		VisualUpgrade1Object.SetActive(false);
		VisualUpgrade2Object.SetActive(false);
	}
	
	//upgrade, and disable for n seconds
	public void Upgrade (string upgName, int duration, ObjectData objData)
	{
		DefenseUnit u = objData.GetMonoOfType<DefenseUnit>() as DefenseUnit;
		u.HandleUpgradeUnit(upgName, duration);

		// The countdown starts only if the unit is active in the hierarchy; otherwise the entry
		// keeps its current value.
		if(u.gameObject.activeInHierarchy)
			StartCoroutine(StartCoolDownForUpgrade(upgName, duration));
	}

	public int GetCurrentCoolDownOfUpgrade (string upgName)
	{
		// Throws KeyNotFoundException for a name not in this unit's upgrade list.
		return upgradesDurationDict[upgName];
	}

	IEnumerator StartCoolDownForUpgrade (string upgName, int duration)
	{
		// With duration 3 the entry reads 3, then 2, 1 and 0 at roughly one-second steps, and the
		// loop then ends.
		upgradesDurationDict[upgName] = duration;
		while(upgradesDurationDict[upgName] > 0)
		{
			yield return new WaitForSeconds(1f);
			upgradesDurationDict[upgName]--;
		}
	}

	public void ResetToDefaults ()
	{
		ResetUpgradeDurationDetails();
	}
}
