/*
 * Adds a single public float field, LifeTime, to UnitWeapon.
 */
using UnityEngine;

public class DefensiveWeapon : UnitWeapon
{
    public float LifeTime;
}
