/*
 * Holds one weapon parameter's base value, display value and range, texts, and UI visibility.
 */
using UnityEngine;

public class WeaponParameter
{
    public string ID;
    public string Name;
    public float baseValue;
    public float displayVal;
    public float displayMin;
    public float displayMax;
    public bool isUpgradable;
    public string description;
    public bool isVisibleOnUI;

    public WeaponParameter(string n, float val, float dv, float dmin, float dmax, string name, string descr,bool visibility=true)
    {
        ID = n;
        baseValue = val;
        displayVal = dv;
        displayMin = dmin;
        displayMax = dmax;
        Name = name;
        description = descr;
        isVisibleOnUI = visibility;

        // Only a positive base value makes the parameter upgradable. For example, 0 or -1 leaves
        // isUpgradable false.
        if (val > 0) isUpgradable = true;
    }
}
