/*
 * A pooled shield that absorbs hit points for one owner. A defense unit's shield also expires
 * after a set number of seconds and reports its end to the unit. An enemy's shield lasts until its
 * points run out. Ending the shield clears the owner's shield fields and returns it to the pool.
 */
using UnityEngine;
using System.Collections;

public class Shield : MonoBehaviour, IReset
{
	int shieldHP;
	DefenseUnit dUnitOwner;
	Enemy enemyOwner;

	public void Initialize(int shieldHP, int durationSec, DefenseUnit owner)
	{
		this.shieldHP = shieldHP;
		dUnitOwner = owner;
		owner.isShield = true;
		owner.ShieldScript = this;
		StartCoroutine(EndShieldAfter(durationSec));
	}

	public void Initialize(int shieldHP, Enemy owner)
	{
		this.shieldHP = shieldHP;
		enemyOwner = owner;
		owner.isShield = true;
		owner.ShieldScript = this;
	}

	IEnumerator EndShieldAfter(int durationSec)
	{
		yield return new WaitForSeconds(durationSec);
		KillShields();
	}

	public void DealDamage(int pts)
	{
		shieldHP -= pts;
		// Extra damage is not passed on: a 30-point shield hit for 50 simply breaks.
		if (shieldHP <= 0)
		{
			KillShields();
		}
	}

	public void KillShields()
	{
		if (dUnitOwner != null)
		{
			dUnitOwner.isShield = false;
			dUnitOwner.ShieldScript = null;
			dUnitOwner.ShieldEnded(gameObject);
		}
		if (enemyOwner != null)
		{
			enemyOwner.isShield = false;
			enemyOwner.ShieldScript = null;
			enemyOwner.ShieldObject = null;
		}
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	/// <summary>
	/// Clearing the owners stops a reused shield from touching its previous owner.
	/// </summary>
	public void ResetToDefaults()
	{
		dUnitOwner = null;
		enemyOwner = null;
	}
}
