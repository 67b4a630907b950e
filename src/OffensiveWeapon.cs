/*
 * Adds two public float settings, ChargeTime and CoolDownTime, to UnitWeapon.
 */
using UnityEngine;

public class OffensiveWeapon : UnitWeapon
{
    public float ChargeTime;
    public float CoolDownTime;   
}
