/*
 * Drops a meteor on a target. The meteor appears at the target's position and waits fallTime
 * seconds. If the target is still active, it deals Mega-type damage through the target's
 * DamageSystem. It then returns itself to the pool.
 */
using UnityEngine;
using System.Collections;

public class Meteor : MonoBehaviour
{
	public float fallTime = 0.5f;

	public void Strike(GameObject target, int damage)
	{
		transform.position = target.transform.position;
		StartCoroutine(Fall(target, damage));
	}

	IEnumerator Fall(GameObject target, int damage)
	{
		yield return new WaitForSeconds(fallTime);

		// A target disabled during the fall, for example one returned to a pool, takes no damage.
		if (target.activeInHierarchy)
		{
			ObjectData objData = Singleton<GameManager>.Instance.GetObjectDataFor(target);
			DamageSystem damageSystem = objData.GetMonoOfType<DamageSystem>() as DamageSystem;
			damageSystem.RecieveDamage(damage, objData, DamageSystem.DamageType.Mega);
		}

		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}
}
