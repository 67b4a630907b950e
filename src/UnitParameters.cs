/*
 * Holds a placed unit's combat stats and runs its attack loop. Initialize reads the unit's
 * UnitWeapon by object name and scales the upgradable parameters by a percentage. It then sets
 * DefenseSystem health and copies damage and rate into the current values that the double-damage
 * and double-rate power-ups change. When DefenseUnit.initDUnit names this component, one coroutine
 * starts: Warp if lifeTime is positive, otherwise Fire. A failed level stops that coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitParameters : MonoBehaviour
{
	public DamageSystem.DamageType damageType = DamageSystem.DamageType.Normal;
	public float damageDuration = 1f;
	public int targets = 1;//enemies on its line one shot damages, nearest first; 0: all of them

	float health;
	float damage;
	float rateOfFire;
	float range;
	float radiusRange;
	float lifeTime;

	float currentDamage;
	float currentRateOfFire;

	Coroutine firing;

	public float Range { get { return range; } }
	public float RadiusRange { get { return radiusRange; } }

	void OnEnable()
	{
		DefenseUnit.initDUnit += HandleinitDUnit;
		GameManager.levelFailed += HandlelevelFailed;
	}

	void OnDisable()
	{
		DefenseUnit.initDUnit -= HandleinitDUnit;
		GameManager.levelFailed -= HandlelevelFailed;
		firing = null;
	}

	public void Initialize(UpgradeChain.UnitUpgradeLevel level, int multiplierPercent)
	{
		UnitWeapon weapon = Singleton<UnitDetails>.Instance.GetUnitWeapon(gameObject.name);
		// A multiplierPercent of 25 gives 1.25, so an upgradable damage parameter with baseValue
		// 40 becomes 50.
		float multiplier = (100 + multiplierPercent) / 100f;

		health = weapon.Health;
		damage = weapon.Damage;
		rateOfFire = weapon.RateOfFire;
		range = weapon.Range;
		ExplosiveWeapon explosive = weapon as ExplosiveWeapon;
		radiusRange = explosive != null ? explosive.RadiusRange : 0f;

		for (int i = 0; i < weapon.Parameters.Count; i++)
		{
			WeaponParameter param = weapon.Parameters[i];
			// Non-upgradable parameters are skipped, which leaves the weapon's own Health, Damage,
			// RateOfFire and Range in place.
			if (!param.isUpgradable)
				continue;
			switch (param.ID)
			{
				case "health":
					health = param.baseValue * multiplier;
					break;
				case "damage":
					damage = param.baseValue * multiplier;
					break;
				case "rate_of_fire":
					rateOfFire = param.baseValue * multiplier;
					break;
				case "range":
					range = param.baseValue * multiplier;
					// The explosion radius scales with range, starting from the ExplosiveWeapon
					// value, or from 0 for other weapons.
					radiusRange *= multiplier;
					break;
				case "life_time":
					lifeTime = param.baseValue * multiplier;
					break;
			}
		}

		DefenseSystem defense = GetComponent<DefenseSystem>();
		// Health is rounded up, so 101.25 becomes 102.
		defense.MaxHealth = Mathf.CeilToInt(health);
		defense.ResetHealth();

		ResetParameters();
	}

	public void StartDoubleDamage()
	{
		// This doubles from the base value, so repeated calls do not stack: a damage of 10 stays
		// at 20.
		currentDamage = damage * 2;
	}

	public void EndDoubleDamage()
	{
		currentDamage = damage;
	}

	public void StartDoubleRate()
	{
		currentRateOfFire = rateOfFire * 2;
	}

	public void EndDoubleRate()
	{
		currentRateOfFire = rateOfFire;
	}

	public void ResetParameters()
	{
		currentDamage = damage;
		currentRateOfFire = rateOfFire;
	}

	void HandleinitDUnit(GameObject DUnit, DefenseUnit DUnitScript)
	{
		// The event is static and reaches every UnitParameters, so only the one belonging to the
		// initialized unit reacts. Any running loop is stopped first so that two loops never run
		// at once.
		if (DUnitScript.UnitParams == this)
		{
			if (firing != null)
				StopCoroutine(firing);
			firing = StartCoroutine(lifeTime > 0 ? Warp(DUnitScript) : Fire(DUnitScript));
		}
	}

	void HandlelevelFailed(string levelEndInfo)
	{
		if (firing != null)
		{
			StopCoroutine(firing);
			firing = null;
		}
	}

	IEnumerator Fire(DefenseUnit dUnit)
	{
		while (true)
		{
			if (dUnit.enemyInSight)
			{
				if (dUnit.isExplosive)
				{
					Explode(dUnit);
					// An explosive unit detonates once, on its first sighting of an enemy, and the
					// loop ends.
					yield break;
				}
				Shoot(dUnit);
				// currentRateOfFire counts shots per minute: a rate of 30 waits 2 seconds between
				// shots, and 60 under double rate waits 1 second.
				yield return new WaitForSeconds(60f / currentRateOfFire);
			}
			else
			{
				yield return null;
			}
		}
	}

	//A defensive unit (the Wormhole) sends every enemy but a mothership on its line away, until its life time ends.
	IEnumerator Warp(DefenseUnit dUnit)
	{
		float end = Time.time + lifeTime;
		while (Time.time < end)
		{
			foreach (RaycastHit2D hit in Physics2D.LinecastAll(dUnit.transform.position, dUnit.RangeEdge.transform.position, dUnit.enemyMask))
			{
				if (!hit.collider.GetComponent<Enemy>().isMotherShip)
					hit.collider.GetComponent<DeathSystem>().DieSilently();
			}
			yield return null;
		}
		GetComponent<DeathSystem>().DieSilently();
	}

	void Shoot(DefenseUnit dUnit)
	{
		RaycastHit2D[] hits = Physics2D.LinecastAll(dUnit.transform.position, dUnit.RangeEdge.transform.position, dUnit.enemyMask);
		// LinecastAll returns hits ordered by distance, so a targets value of 2 damages the two
		// nearest enemies. An enemy skipped by the check below still uses up one of those slots.
		for (int i = 0; i < hits.Length && (targets == 0 || i < targets); i++)
		{
			//an enemy spawned this frame has no DefenseSystem in its DamageSystem until its Start
			if (hits[i].collider.GetComponent<DamageSystem>().Defense != null)
				dUnit.damageSystem.CauseDamage(Mathf.CeilToInt(currentDamage), hits[i].collider.gameObject, damageType, damageDuration);
		}
	}

	void Explode(DefenseUnit dUnit)
	{
		List<GameObject> enemies = dUnit.rangeForExplosives.GetAllEnemiesInRange();
		for (int i = 0; i < enemies.Count; i++)
		{
			dUnit.damageSystem.CauseDamage(Mathf.CeilToInt(currentDamage), enemies[i], damageType, damageDuration);
		}
		dUnit.KillIt();
	}
}
