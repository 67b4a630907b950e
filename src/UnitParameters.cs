using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitParameters : MonoBehaviour
{
	public DamageSystem.DamageType damageType = DamageSystem.DamageType.Normal;
	public float damageDuration = 1f;

	float health;
	float damage;
	float rateOfFire;
	float range;
	float radiusRange;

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
					radiusRange *= multiplier;
					break;
			}
		}

		DefenseSystem defense = GetComponent<DefenseSystem>();
		defense.MaxHealth = Mathf.CeilToInt(health);
		defense.ResetHealth();

		ResetParameters();
	}

	public void StartDoubleDamage()
	{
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
		if (DUnitScript.UnitParams == this)
		{
			if (firing != null)
				StopCoroutine(firing);
			firing = StartCoroutine(Fire(DUnitScript));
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
					yield break;
				}
				Shoot(dUnit);
				yield return new WaitForSeconds(60f / currentRateOfFire);
			}
			else
			{
				yield return null;
			}
		}
	}

	void Shoot(DefenseUnit dUnit)
	{
		RaycastHit2D hit = Physics2D.Linecast(dUnit.transform.position, dUnit.RangeEdge.transform.position, dUnit.enemyMask);
		if (hit.collider != null)
		{
			dUnit.damageSystem.CauseDamage(Mathf.CeilToInt(currentDamage), hit.collider.gameObject, damageType, damageDuration);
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
