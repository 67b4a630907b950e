/*
 * A module that produces power or crystals over time for the player to collect. Initialize
 * restarts a coroutine that adds one cycle's amount every cycleTime seconds until the store holds
 * capacityCycles cycles. It raises moduleCapacityFull when the store fills. A click or a pointer
 * entering the module hands the whole store to ResourceManager and empties it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ResourceProductionUnit : MonoBehaviour, IInitialize, IReset, IPointerClickHandler, IPointerEnterHandler
{
	public enum ProductionUnitType
	{
		PowerModule,
		Crystal
	}

	public static event System.Action<GameObject> informSellOfModule;
	public static event System.Action<GameObject> moduleCapacityFull;

	public ProductionUnitType moduleType;
	public float cycleTime = 5f;
	public int capacityCycles = 3;

	int stored;
	Coroutine production;

	public void Initialize()
	{
		if (production != null)
			StopCoroutine(production);
		production = StartCoroutine(Produce());
	}

	IEnumerator Produce()
	{
		int perCycle;
		// The per-cycle amount is read once, when production starts. Survival mode uses one amount
		// for both module types.
		if (CurrentGame.currentGameType == GameManager.GameType.Survival)
			perCycle = Singleton<SurvivalModeManager>.Instance.PowerCrystalCountPerCycle;
		else if (moduleType == ProductionUnitType.PowerModule)
			perCycle = CurrentGame.currentStageProps.Power;
		else
			perCycle = CurrentGame.currentStageProps.Crystals;

		// With 10 per cycle and 3 capacity cycles, the store stops at 30 after three cycles. A
		// per-cycle amount of 0 gives a capacity of 0, so nothing builds up.
		int capacity = perCycle * capacityCycles;

		while (true)
		{
			yield return new WaitForSeconds(cycleTime);
			if (stored < capacity)
			{
				stored += perCycle;
				// Fires on the cycle that fills the store; after a collection the store can fill
				// and fire again.
				if (stored >= capacity && moduleCapacityFull != null)
				{
					moduleCapacityFull(gameObject);
				}
			}
		}
	}

	public void OnPointerClick(PointerEventData data)
	{
		Collect();
	}

	public void OnPointerEnter(PointerEventData data)
	{
		Collect();
	}

	void Collect()
	{
		if (stored > 0)
		{
			if (moduleType == ProductionUnitType.PowerModule)
				Singleton<ResourceManager>.Instance.AddResource(ResourceManager.ResourceType.Power, stored);
			else
				Singleton<ResourceManager>.Instance.AddResource(ResourceManager.ResourceType.Crystal, stored);
			stored = 0;
		}
	}

	public void ResetToDefaults()
	{
		if (production != null)
		{
			StopCoroutine(production);
			production = null;
		}
		stored = 0;
	}
}
