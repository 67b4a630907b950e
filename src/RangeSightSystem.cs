/*
 * Shows the attack range of its defense unit. ReScanRange places an edge marker range units along
 * the unit's up direction. When GUIPodScript asks to show or hide the range for this unit,
 * GameManager draws or hides a line from the unit to that marker.
 */
using UnityEngine;

public class RangeSightSystem : MonoBehaviour, IInitialize
{
	public GameObject DUnit;
	public GameObject RangeEdgeObject;

	void OnEnable()
	{
		GUIPodScript.showRange += HandleshowRange;
		GUIPodScript.hideRange += HandlehideRange;
	}

	void OnDisable()
	{
		GUIPodScript.showRange -= HandleshowRange;
		GUIPodScript.hideRange -= HandlehideRange;
	}

	void HandleshowRange(GameObject obj)
	{
		if (obj == DUnit)
		{
			Singleton<GameManager>.Instance.ShowRangeLine(DUnit.transform.position, RangeEdgeObject.transform.position);
		}
	}

	void HandlehideRange(GameObject obj)
	{
		if (obj == DUnit)
		{
			Singleton<GameManager>.Instance.HideRangeLine();
		}
	}

	public void Initialize()
	{
		ReScanRange();
	}

	public void ReScanRange()
	{
		float range = DUnit.GetComponent<UnitParameters>().Range;
		// The marker stays where it is until this runs again, so it must be rerun after the unit's
		// range or placement changes.
		RangeEdgeObject.transform.position = DUnit.transform.position + DUnit.transform.up * range;
	}
}
