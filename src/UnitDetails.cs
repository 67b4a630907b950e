/*
 * Builds a catalogue of every placeable unit at startup, keyed by display name, and answers
 * lookups for its stats, upgradable parameters and power-ups. Init fills the dictionary through
 * the CreateWeapon overloads, which set each unit's stats, attach parameter entries and, for
 * offensive units, power-ups. It then unregisters this object from SplashScreen and runs the
 * caller's callback. When SplashScreen raises gameDataLoaded, every catalogued unit is registered
 * with ProgressionManager at its unlock XP level, so Init must have filled the dictionary first or
 * nothing is registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store.norlavia;

public class UnitDetails : Singleton<UnitDetails>, IInitCallBack
{
    /// <summary>
    /// Keyed by each unit's Name. Add throws on a repeated name, so every name in DefineWeapons
    /// must be unique and DefineWeapons can run only once per instance.
    /// </summary>
    private Dictionary<string, UnitWeapon> UnitDetailsDictionary = new Dictionary<string, UnitWeapon>();
    public enum UnitType
    {
        DUnit,
        OUnit,
        Explosive
    }

   
    /// <summary>
    /// Every unit defined below starts with this Health.
    /// </summary>
    private int defaultUnitHealth = 200;
    /// <summary>
    /// These labels are passed to the parameter entries built in CreateParameterAndAdd, alongside
    /// each parameter's display name.
    /// </summary>
    private string weaponHealth = "Weapon Health";
    private string weaponDamage = "Weapon Damage";
    private string weaponRange = "Weapon Range";
    private string weaponRateOfFire = "Weapon Rate of Fire";
    private string weaponLifeTime = "Weapon Life Time";
    private string unitName;
    private int upgDuration;
    private Action initCallBack;

    /// <summary>
    /// Subscribing here and removing in OnDisable means a disabled instance does not receive
    /// gameDataLoaded.
    /// </summary>
    private void OnEnable()
    {
        SplashScreen.gameDataLoaded += HandlegameDataLoaded;
    }

    private void OnDisable()
    {
        SplashScreen.gameDataLoaded -= HandlegameDataLoaded;
    }

    private void HandlegameDataLoaded()
    {
        RegisterUnitUnlocks();
    }

    /// <summary>
    /// Runs synchronously, so the catalogue is complete before callBack runs and the callback can
    /// use any getter. A second call on the same instance throws from Dictionary.Add before the
    /// callback is reached.
    /// </summary>
    public void Init(Action callBack)
    {
        initCallBack = callBack;

        DefineWeapons();

        InitComplete();
    }

    private void InitComplete()
    {
        // Detaches this object from SplashScreen before notifying the caller; initCallBack must be
        // non-null here or the call throws.
        SplashScreen.UnRegisterSingleton(gameObject);
        initCallBack();
    }

    /// <summary>
    /// Returns the unit's power-up IDs in insertion order. An unknown unit, or a defensive or
    /// explosive unit (these get no power-ups), gives an empty list, never null.
    /// </summary>
    public List<string> GetAllUpgradesFor(string UnitName)
    {
        List<string> result = new List<string>();

        if(UnitDetailsDictionary.ContainsKey(UnitName))
        {
            List<WeaponPowerUp> upgradesList = UnitDetailsDictionary[UnitName].PowerUps;

            for(int i=0;i<upgradesList.Count;i++)
            {
                result.Add(upgradesList[i].ID);
            }
        }

        return result;      
    }

    /// <summary>
    /// Returns the duration of the first power-up whose ID matches. An unknown unit name throws
    /// inside the try, the message is logged and 0 is returned, as happens for any other exception
    /// raised by the lookup.
    /// </summary>
    public int GetDurationOfUpgrade(string UnitName,string upgID)
    {
        try
        {
            return UnitDetailsDictionary[UnitName].PowerUps.Find(
                delegate(WeaponPowerUp upg) { return upg.ID == upgID; }).Duration;
        }
        catch (Exception e)
        { Debug.Log(e.Message); }

        return 0;


    }

    /// <summary>
    /// Returns the stored instance itself, so a caller's changes show up in every later lookup; an
    /// unknown name gives null.
    /// </summary>
    public UnitWeapon GetUnitWeapon(string unitName)
    {
        if (UnitDetailsDictionary.ContainsKey(unitName))
        {
            return UnitDetailsDictionary[unitName];           
        }

        return null;
    }

    public List<string> GetAllUnits()
    {
        return UnitDetailsDictionary.Keys.ToList<string>();
    }

    /// <summary>
    /// Copies the list, so callers can add or remove entries without touching the unit's own list;
    /// an unknown name gives null rather than an empty list.
    /// </summary>
    public List<WeaponParameter> GetUnitWeaponParameters(string unitName)
    {
        if (UnitDetailsDictionary.ContainsKey(unitName))
        {
            return new List<WeaponParameter>(UnitDetailsDictionary[unitName].Parameters);
        }

        return null;

    }

    /// <summary>
    /// Passes each unit's name as both the first and second argument, together with its
    /// UnlockedAtXPLevel.
    /// </summary>
    private void RegisterUnitUnlocks()
    {
        List<UnitWeapon> allUnits = UnitDetailsDictionary.Values.ToList();
        for (int i = 0; i < allUnits.Count; i++)
        {
            ProgressionManager.Instance.RegisterUnlock(allUnits[i].Name, allUnits[i].Name, allUnits[i].UnlockedAtXPLevel);
        }
    }    

    /// <summary>
    /// Each call passes, in order: name, description, unlock XP level, resource, power, recharge
    /// time, health, damage, total damage power, range and rate of fire. Then come the overload's
    /// own float fields, the unit type and the parameter IDs to expose; the static type of the
    /// first argument picks the overload. For example, Turret gets resource 50, power 25, recharge
    /// 10, health 200, damage 10, total damage 30, range 99, rate of fire 45, charge 0, cooldown
    /// 2.5, and three power-ups.
    /// </summary>
    private void DefineWeapons()
    {
        //Turret
        OffensiveWeapon turret = new OffensiveWeapon();
        CreateWeapon(turret, "Turret", "Fires Anti Spaceship Bullets", 1,
            50, 25, 10, defaultUnitHealth, 10, 30, 99, 45, 0, 2.5f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Rocket Launcher
        OffensiveWeapon rocketLauncher = new OffensiveWeapon();
        CreateWeapon(rocketLauncher, "Rocket Launcher", "Fires Rocket Missiles", 1,
            75, 50, 10, defaultUnitHealth, 15, 40, 99, 40, 0, 6f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Laser Turret
        OffensiveWeapon laserTurret = new OffensiveWeapon();
        CreateWeapon(laserTurret, "Laser Turret", "Fires Laser Bullets", 2,
            75, 75, 10, defaultUnitHealth, 5, 40, 99, 80, 0, 1.5f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Rebound Turret
        OffensiveWeapon reboundTurret = new OffensiveWeapon();
        // The two trailing bools set both addPowerUps and isPremium to true.
        CreateWeapon(reboundTurret, "Rebound Turret", "Fires ammo which <color=lime>bounces off enemies</color>, causing equal damage to any enemy in its path\n<color=lime>Upto 2 bounces, Can pierce shields</color>", 0,
            100, 100, 20, defaultUnitHealth, 15, 60, 99, 40, 0, 4f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" }, true, true);
        //Space Mine
        ExplosiveWeapon spaceMine = new ExplosiveWeapon();
        // The explosive overload has no addPowerUps parameter, so this trailing false is
        // isPremium, and 3f and 1f fill chargeTime and radiusRange.
        CreateWeapon(spaceMine, "Space Mine", "A mine which explodes when an enemy enters its range.\nDeals Heavy Damage\nOne time use.", 2,
            100, 100, 30, defaultUnitHealth, 400, 100, 2, 0, 3f, 1f,
            UnitType.Explosive, new string[2] { "rate_of_fire", "range" }, false);
        //EMP Mine
        ExplosiveWeapon empMine = new ExplosiveWeapon();
        // The trailing true here is isPremium; damage and total damage are both 0.
        CreateWeapon(empMine, "EMP Mine", "A mine which explodes when an enemy enters its range.\nDeals EMP damage stopping enemy(s) for a while\n<color=lime>Effective even for Mothership</color>\nOne time use.", 0,
            100, 100, 30, defaultUnitHealth, 0, 0, 2, 0, 3f, 1f,
            UnitType.Explosive, new string[2] { "rate_of_fire", "range" }, true);
        //EMP Cannon
        OffensiveWeapon empCannon = new OffensiveWeapon();
        CreateWeapon(empCannon, "EMP Cannon", "Stops Enemy for a while with EMP damage\n<color=red>Ineffective against Mothership</color>", 3,
            50, 50, 10, defaultUnitHealth, 5, 20, 99, 30, 2f, 4f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Laser Emitter
        OffensiveWeapon laserEmitter = new OffensiveWeapon();
        CreateWeapon(laserEmitter, "Laser Emitter", "Emits dual powerful laser beams", 3,
            125, 100, 20, defaultUnitHealth, 60, 70, 99, 35, 2f, 5f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Gamma Ray Gun
        OffensiveWeapon gammaRayGun = new OffensiveWeapon();
        CreateWeapon(gammaRayGun, "Gamma-Ray Gun", "Fires a beam which damages <color=lime>all enemies in its path</color>\n<color=lime>Can pierce shields</color> except for Mothership", 0,
            100, 100, 20, defaultUnitHealth, 35, 55, 99, 50, 0f, 6f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" }, true, true);
        //Plasma Burn Cannon
        OffensiveWeapon plasmaBurnCannon = new OffensiveWeapon();
        CreateWeapon(plasmaBurnCannon, "Fire Cannon", "Causes fire damage over time with fireballs\n<color=lime>If enemy is on fire when it explodes, then it deals half the fire damage to all enemies nearby</color>", 5,
            125, 125, 20, defaultUnitHealth, 60, 75, 99, 40, 0f, 6f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Sonic Emitter
        OffensiveWeapon sonicEmitter = new OffensiveWeapon();
        CreateWeapon(sonicEmitter, "Sonic Emitter", "Fires Ultrasonic waves which damage multiple enemies\n<color=lime>Can pierce shields</color> except for Mothership", 5,
            75, 100, 10, defaultUnitHealth, 25, 50, 99, 50, 0f, 4f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //Plasma Cannon
        OffensiveWeapon plasmaCannon = new OffensiveWeapon();
        CreateWeapon(plasmaCannon, "Plasma Cannon", "Fires a powerful charged Plasma Ball", 6,
            125, 125, 20, defaultUnitHealth, 60, 75, 99, 50, 2f, 3f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });
        //TeslaDestroyer
        OffensiveWeapon teslaDestroyer = new OffensiveWeapon();
        CreateWeapon(teslaDestroyer, "Tesla Destroyer", "Strikes the enemy with powerful electric bolts, causing heavy damage", 8,
            125, 150, 20, defaultUnitHealth, 75, 90, 99, 30, 1.5f, 6f,
            UnitType.OUnit, new string[3] { "health", "damage", "rate_of_fire" });

        //Defensive
        //Wormhole
        DefensiveWeapon wormhole = new DefensiveWeapon();
        // The single float, 7.5, is LifeTime, and it is this defensive unit's only upgradable
        // parameter.
        CreateWeapon(wormhole, "Wormhole", "Sends enemies to another dimension from where they will never come back\n<color=red>Ineffective against Mothership</color>", 10,
            125, 125, 35, defaultUnitHealth, 0, 0, 2, 0, 7.5f, 
            UnitType.DUnit, new string[1] { "life_time" });
    }

    /// <summary>
    /// Power-ups are added before parameters, and the unit enters the dictionary last, after every
    /// field has been set.
    /// </summary>
    private void CreateWeapon(OffensiveWeapon weapon, string name, string desc, int unlockedAtLevel,
        int resReq, int powReq, int rechTime, int health, int damage, int totDmgPower, int range, int ROF,
        float chargeTime, float coolDown, UnitType type, string[] upgradableParams, bool addPowerUps = true, bool isPremium=false)       
    {
        //Basics
        weapon.Name = name;
        weapon.Description = desc;
        weapon.UnlockedAtXPLevel = unlockedAtLevel;
        weapon.ResourceRequired = resReq;
        weapon.PowerRequired = powReq;
        weapon.RechargeTime = rechTime;

        //Params
        weapon.Health = health;
        weapon.Damage = damage;
        weapon.TotalDamagePower = totDmgPower;
        weapon.Range = range;
        weapon.RateOfFire = ROF;
        weapon.ChargeTime = chargeTime;
        weapon.CoolDownTime = coolDown;

        //Generic
        weapon.type = type;

        //Upgradable Params
        weapon.Parameters = new List<WeaponParameter>();
        weapon.PowerUps = new List<WeaponPowerUp>();

        weapon.isPremium = isPremium;

        if (addPowerUps) AddPowerUpsToWeapon(weapon);

        //Allocate each upgradable param the relavent info
        for (int i = 0; i < upgradableParams.Length; i++)
        {
            CreateParameterAndAdd(upgradableParams[i], weapon);
        }

        // Throws ArgumentException if a unit with the same name already exists, so this weapon is
        // not stored.
        UnitDetailsDictionary.Add(weapon.Name, weapon);            
    }

    /// <summary>
    /// Defensive units carry LifeTime instead of charge and cooldown times and never get power-ups.
    /// PowerUps is still created, empty, so GetAllUpgradesFor can read it.
    /// </summary>
    private void CreateWeapon(DefensiveWeapon weapon, string name, string desc, int unlockedAtLevel,
     int resReq, int powReq, int rechTime, int health, int damage, int totDmgPower, int range, int ROF,
     float lifeTime, UnitType type, string[] upgradableParams, bool isPremium=false)
    {
        //Basics
        weapon.Name = name;
        weapon.Description = desc;
        weapon.UnlockedAtXPLevel = unlockedAtLevel;
        weapon.ResourceRequired = resReq;
        weapon.PowerRequired = powReq;
        weapon.RechargeTime = rechTime;

        //Params
        weapon.Health = health;
        weapon.Damage = damage;
        weapon.TotalDamagePower = totDmgPower;
        weapon.Range = range;
        weapon.RateOfFire = ROF;
        weapon.LifeTime = lifeTime;

        //Generic
        weapon.type = type;

        //Parameters
        weapon.Parameters = new List<WeaponParameter>();
        weapon.PowerUps = new List<WeaponPowerUp>();

        weapon.isPremium = isPremium;

        //Allocate each upgradable param the relavent info
        for (int i = 0; i < upgradableParams.Length; i++)
        {
            CreateParameterAndAdd(upgradableParams[i], weapon);
        }

        UnitDetailsDictionary.Add(weapon.Name, weapon);
    }

    /// <summary>
    /// Explosive units store RadiusRange where offensive units store a cooldown, and they never get
    /// power-ups.
    /// </summary>
    private void CreateWeapon(ExplosiveWeapon weapon, string name, string desc, int unlockedAtLevel,
      int resReq, int powReq, int rechTime, int health, int damage, int totDmgPower, int range, int ROF,
      float chargeTime, float radiusRange, UnitType type, string[] upgradableParams, bool isPremium=false)
    {
        //Basics
        weapon.Name = name;
        weapon.Description = desc;
        weapon.UnlockedAtXPLevel = unlockedAtLevel;
        weapon.ResourceRequired = resReq;
        weapon.PowerRequired = powReq;
        weapon.RechargeTime = rechTime;

        //Params
        weapon.Health = health;
        weapon.Damage = damage;
        weapon.TotalDamagePower = totDmgPower;
        weapon.Range = range;
        weapon.RateOfFire = ROF;
        weapon.ChargeTime = chargeTime;
        weapon.RadiusRange = radiusRange;

        //Generic
        weapon.type = type;

        weapon.Parameters = new List<WeaponParameter>();
        weapon.PowerUps = new List<WeaponPowerUp>();

        weapon.isPremium = isPremium;

        //Allocate each upgradable param the relavent info
        for (int i = 0; i < upgradableParams.Length; i++)
        {
            CreateParameterAndAdd(upgradableParams[i], weapon);
        }

        UnitDetailsDictionary.Add(weapon.Name, weapon);
    }

    /// <summary>
    /// Builds one parameter entry from the weapon's stats, so each CreateWeapon overload must set
    /// those stats before calling this. Only damage passes two different values, Damage and
    /// TotalDamagePower (10 and 30 for Turret); the other cases repeat one value. The fourth and
    /// fifth arguments are 0 and 100, except for range (0 and 5) and life_time (0 and 20).
    /// </summary>
    private void CreateParameterAndAdd(string paramID, UnitWeapon weapon)
    {
        WeaponParameter param;

        switch (paramID)
        {
            case "health":
                // Only this case passes the extra trailing false.
                param = new WeaponParameter(paramID, weapon.Health, weapon.Health, 0, 100, "Health", weaponHealth, false);
                break;
            case "damage":
                param = new WeaponParameter(paramID, weapon.Damage, weapon.TotalDamagePower, 0, 100, "Damage", weaponDamage);
                break;
            case "rate_of_fire":
                param = new WeaponParameter(paramID, weapon.RateOfFire, weapon.RateOfFire, 0, 100, "Rate Of Fire", weaponRateOfFire);
                break;
            case "range":
                param = new WeaponParameter(paramID, weapon.Range, weapon.Range, 0, 5, "Range", weaponRange);
                break;
            case "life_time":
                // The cast throws InvalidCastException unless the weapon is a DefensiveWeapon, so
                // life_time belongs only in defensive units' parameter lists.
                DefensiveWeapon defWeapon = (DefensiveWeapon)weapon;
                param = new WeaponParameter(paramID, defWeapon.LifeTime, defWeapon.LifeTime, 0, 20, "Life Time", weaponLifeTime);
                break;
            // Any unrecognised ID still produces a Health entry labelled Health, keeping the given
            // ID but leaving out the trailing false that the health case passes.
            default:
                param = new WeaponParameter(paramID, weapon.Health, weapon.Health, 0, 100, "Health", weaponHealth);
                break;
        }

        weapon.Parameters.Add(param);

    }

    /// <summary>
    /// Gives the weapon three power-ups with store IDs, built with 10, 10 and 20 as their second
    /// argument; this order is the order GetAllUpgradesFor returns.
    /// </summary>
    private void AddPowerUpsToWeapon(OffensiveWeapon weapon)
    {
        WeaponPowerUp doubleDamage = new WeaponPowerUp(StoreAssets.DOUBLE_DAMAGE_ID, 10);
        WeaponPowerUp doubleRate = new WeaponPowerUp(StoreAssets.DOUBLE_RATE_ID, 10);
        WeaponPowerUp shield = new WeaponPowerUp(StoreAssets.SHIELD_ID, 20);

        weapon.PowerUps.Add(doubleDamage);
        weapon.PowerUps.Add(doubleRate);
        weapon.PowerUps.Add(shield);
    }
}
