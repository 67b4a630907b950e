/*
 * Tracks per-stage objectives tied to game statistics. Init defines the known objectives by id.
 * Each stage load builds fresh targets from the stage's map of ids to limits and announces them,
 * while survival mode clears them. Stat updates add to the matching targets, and AtMost objectives
 * fail as soon as their limit is passed. Every target is checked when SpawnManager asks. The
 * decided flag lets at most one objectiveFailed fire per stage, and none once the level is won.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VELTEREL_ObjectivesManager : Singleton<VELTEREL_ObjectivesManager>, IInitCallBack
{
	public static event Action<Dictionary<VELTEREL_Objective, VELTEREL_ObjectiveTarget>> objectivesLoaded;
	public static event Action<VELTEREL_Objective, VELTEREL_ObjectiveTarget> objectiveFailed;

	Dictionary<string, VELTEREL_Objective> objectivesDict = new Dictionary<string, VELTEREL_Objective>();
	Dictionary<VELTEREL_Objective, VELTEREL_ObjectiveTarget> currentTargets = new Dictionary<VELTEREL_Objective, VELTEREL_ObjectiveTarget>();
	bool decided;

	/// <summary>
	/// True only when every target is met; with no targets, as in survival mode, it is true.
	/// </summary>
	public bool GetObjectivesStatus
	{
		get
		{
			foreach (VELTEREL_ObjectiveTarget target in currentTargets.Values)
			{
				if (!IsMet(target))
					return false;
			}
			return true;
		}
	}

	public void Init(Action callBack)
	{
		DefineObjectives();
		SplashScreen.UnRegisterSingleton(gameObject);
		callBack();
	}

	void OnEnable()
	{
		GameManager.loadStageParameters += HandleloadStageParameters;
		GameManager.loadSurvivalModeParams += HandleloadSurvivalModeParams;
		GameStatistics.gameStatUpdated += HandlegameStatUpdated;
		SpawnManager.checkObjectivesStatus += HandlecheckObjectivesStatus;
		SpawnManager.levelWon += HandlelevelWon;
	}

	void OnDisable()
	{
		GameManager.loadStageParameters -= HandleloadStageParameters;
		GameManager.loadSurvivalModeParams -= HandleloadSurvivalModeParams;
		GameStatistics.gameStatUpdated -= HandlegameStatUpdated;
		SpawnManager.checkObjectivesStatus -= HandlecheckObjectivesStatus;
		SpawnManager.levelWon -= HandlelevelWon;
	}

	void DefineObjectives()
	{
		CreateObjective("MaxWeaponsLost", GameStatistics.LOST_WEAPONS, VELTEREL_Objective.ObjectiveCriteria.AtMost, "Lose no more than {0} weapons");
		CreateObjective("MinCrystalsCollected", GameStatistics.CRYSTALS_COLLECTED, VELTEREL_Objective.ObjectiveCriteria.AtLeast, "Collect at least {0} crystals");
	}

	void CreateObjective(string id, string statID, VELTEREL_Objective.ObjectiveCriteria criteria, string displayString)
	{
		VELTEREL_Objective objective = new VELTEREL_Objective();
		objective.id = id;
		objective.associatedStatID = statID;
		objective.criteria = criteria;
		objective.displayString = displayString;
		objectivesDict.Add(id, objective);
	}

	void HandleloadStageParameters(NORLAVIA_PlanetStageProperties stageProps)
	{
		currentTargets.Clear();
		decided = false;
		foreach (KeyValuePair<string, int> kvp in stageProps.objectivesDict)
		{
			VELTEREL_ObjectiveTarget target = new VELTEREL_ObjectiveTarget();
			// A stage key that matches no defined objective throws KeyNotFoundException here.
			target.objective = objectivesDict[kvp.Key];
			target.currentVal = 0;
			target.maxVal = kvp.Value;
			currentTargets.Add(target.objective, target);
		}

		if (objectivesLoaded != null)
		{
			objectivesLoaded(currentTargets);
		}
	}

	void HandleloadSurvivalModeParams()
	{
		currentTargets.Clear();
	}

	void HandlegameStatUpdated(string statID, GameStat stat, int amountAdded)
	{
		foreach (VELTEREL_ObjectiveTarget target in currentTargets.Values)
		{
			if (target.objective.associatedStatID == statID)
			{
				target.currentVal += amountAdded;
				// Only AtMost objectives can fail mid-stage, since an AtLeast count can still
				// rise. With MaxWeaponsLost set to 2, the third lost weapon makes 3 > 2 and fails
				// it.
				if (target.objective.criteria == VELTEREL_Objective.ObjectiveCriteria.AtMost && !IsMet(target))
				{
					Fail(target);
				}
			}
		}
	}

	void HandlecheckObjectivesStatus()
	{
		foreach (VELTEREL_ObjectiveTarget target in currentTargets.Values)
		{
			// AtLeast shortfalls surface here, such as 7 crystals against a minimum of 10.
			if (!IsMet(target))
			{
				Fail(target);
			}
		}
	}

	void HandlelevelWon()
	{
		decided = true;
	}

	bool IsMet(VELTEREL_ObjectiveTarget target)
	{
		if (target.objective.criteria == VELTEREL_Objective.ObjectiveCriteria.AtMost)
			return target.currentVal <= target.maxVal;
		return target.currentVal >= target.maxVal;
	}

	void Fail(VELTEREL_ObjectiveTarget target)
	{
		// decided is cleared only by a stage load.
		if (decided)
			return;
		decided = true;
		if (objectiveFailed != null)
		{
			objectiveFailed(target.objective, target);
		}
	}

	public List<VELTEREL_ObjectiveTarget> GetAllObjectiveTargets()
	{
		// The list is new, but its targets are the same objects this manager keeps updating.
		return new List<VELTEREL_ObjectiveTarget>(currentTargets.Values);
	}
}
