/*
 * Serializable base for a weapon's stat data. UnitParameters reads Health, Damage, RateOfFire,
 * Range and the upgradable Parameters list from it.
 */
using System.Collections.Generic;

[System.Serializable]
public abstract class UnitWeapon
{
	public string Name;
	public string Description;
	public int UnlockedAtXPLevel;
	public int ResourceRequired;
	public int PowerRequired;
	public float RechargeTime;

	public int Health;
	public int Damage;
	public int TotalDamagePower;
	public int Range;
	public int RateOfFire;

	public UnitDetails.UnitType type;

	public List<WeaponParameter> Parameters;
	public List<WeaponPowerUp> PowerUps;

	public bool isPremium;
}
