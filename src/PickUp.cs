using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class PickUp : MonoBehaviour, IPointerClickHandler
{
	public static event System.Action<GameObject> pickupDropped;
	public static event System.Action<GameObject> pickupTaken;

	public ResourceManager.ResourceType typeOfPickup;

	int amount;

	public void Initialize(int amount, int lifeTime, Vector3 pos, bool canTap, bool collectOnExpiry)
	{
		this.amount = amount;
		transform.position = pos;

		if (pickupDropped != null)
		{
			pickupDropped(gameObject);
		}

		StartCoroutine(Expire(lifeTime));
	}

	public void OnPointerClick(PointerEventData data)
	{
		Collect();
	}

	IEnumerator Expire(int lifeTime)
	{
		yield return new WaitForSeconds(lifeTime);
		Collect();
	}

	void Collect()
	{
		Singleton<ResourceManager>.Instance.AddResource(typeOfPickup, amount);
		if (pickupTaken != null)
		{
			pickupTaken(gameObject);
		}
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}
}
