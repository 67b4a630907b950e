/*
 * Adds two public float settings, ChargeTime and RadiusRange, to UnitWeapon.
 */
using UnityEngine;

public class ExplosiveWeapon : UnitWeapon
{
    public float ChargeTime;
    public float RadiusRange;
}
