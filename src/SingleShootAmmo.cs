/*
 * Drives a pooled projectile: Initialize sets which side it hits and how many hits it has, and
 * starts a lifetime timer, and SetVelocity launches it. Each matching trigger contact deals
 * damagePoints through the target's DamageSystem and spends one hit. The projectile goes back to
 * GeneralPool when its hits run out or lifeTime elapses. ResetToDefaults, its IReset member,
 * zeroes velocity and hits and raises ammoReset.
 */
using UnityEngine;
using System.Collections;

public class SingleShootAmmo : MonoBehaviour, IReset
{
	public static event System.Action<GameObject> ammoReset;

	public int damagePoints = 10;
	public float lifeTime = 5f;
	public GameObject trailFXPrefab;

	Rigidbody2D rb2d;
	bool hitsEnemies;
	int hitsLeft;

	void Awake()
	{
		rb2d = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// A hits value of zero or less makes OnTriggerEnter2D ignore every contact, so the projectile
	/// then only expires by lifetime.
	/// </summary>
	public void Initialize(bool isDefenseAmmo, bool followFX, int hits, ParticleSystemSimulationSpace fxSpace)
	{
		hitsEnemies = isDefenseAmmo;
		hitsLeft = hits;

		if (followFX && trailFXPrefab != null)
		{
			GameObject fx = Singleton<GeneralPool>.Instance.getItemFromPool(trailFXPrefab.tag, trailFXPrefab.name);
			fx.GetComponent<FXHelper>().FollowObject(gameObject, fxSpace);
		}

		StartCoroutine(EndLife());
	}

	public void SetVelocity(float speed, Vector3 dir)
	{
		// Normalizing lets speed alone set the magnitude: dir (3,4,0) with speed 2 gives a
		// velocity of (1.2,1.6).
		rb2d.velocity = dir.normalized * speed;
	}

	IEnumerator EndLife()
	{
		yield return new WaitForSeconds(lifeTime);
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (hitsLeft <= 0 || !IsTarget(other.gameObject))
			return;

		ObjectData objData = Singleton<GameManager>.Instance.GetObjectDataFor(other.gameObject);
		if (objData == null)
		{
			objData = other.GetComponent<ObjectData>();
		}
		DamageSystem damage = objData.GetMonoOfType<DamageSystem>() as DamageSystem;
		damage.RecieveDamage(damagePoints, objData);

		hitsLeft--;
		if (hitsLeft <= 0)
		{
			Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
		}
	}

	bool IsTarget(GameObject obj)
	{
		if (hitsEnemies)
		{
			return obj.CompareTag(Tags.TagValues[(int)Tags.GameTags.Enemy]);
		}
		return obj.CompareTag(Tags.TagValues[(int)Tags.GameTags.OUnit])
			|| obj.CompareTag(Tags.TagValues[(int)Tags.GameTags.DUnit])
			|| obj.CompareTag(Tags.TagValues[(int)Tags.GameTags.Explosive]);
	}

	public void ResetToDefaults()
	{
		rb2d.velocity = Vector2.zero;
		hitsLeft = 0;
		if (ammoReset != null)
		{
			ammoReset(gameObject);
		}
	}
}
