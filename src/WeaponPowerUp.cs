/*
 * Pairs a string id with an integer duration, both set once.
 */
using UnityEngine;

public class WeaponPowerUp 
{
    public string ID;
    public int Duration;

    public WeaponPowerUp(string id,int dur)
    {
        ID = id;
        Duration = dur;
    }

}
