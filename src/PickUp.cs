/*
 * A collectible that stays out for a limited time. Tapping collects it if tapping is allowed. When
 * its lifetime ends, it is collected or discarded according to collectOnExpiry. Either way,
 * pickupTaken is raised and the object returns to the pool. pickupDropped announces it on
 * Initialize.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class PickUp : MonoBehaviour, IPointerClickHandler
{
	public static event System.Action<GameObject> pickupDropped;
	public static event System.Action<GameObject> pickupTaken;

	public ResourceManager.ResourceType typeOfPickup;

	int amount;
	bool canTap;
	bool collectOnExpiry;

	public void Initialize(int amount, int lifeTime, Vector3 pos, bool canTap, bool collectOnExpiry)
	{
		this.amount = amount;
		this.canTap = canTap;
		this.collectOnExpiry = collectOnExpiry;
		transform.position = pos;

		if (pickupDropped != null)
		{
			pickupDropped(gameObject);
		}

		// lifeTime is counted in whole seconds.
		StartCoroutine(Expire(lifeTime));
	}

	public void OnPointerClick(PointerEventData data)
	{
		// A tap always adds the resource, whatever collectOnExpiry says.
		if (canTap)
		{
			Collect(true);
		}
	}

	IEnumerator Expire(int lifeTime)
	{
		yield return new WaitForSeconds(lifeTime);
		Collect(collectOnExpiry);
	}

	// An expired pick-up that is not collected on expiry is discarded: it goes back with nothing added
	void Collect(bool addResource)
	{
		if (addResource)
		{
			Singleton<ResourceManager>.Instance.AddResource(typeOfPickup, amount);
		}
		if (pickupTaken != null)
		{
			pickupTaken(gameObject);
		}
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}
}
