/*
 * Drives one placed defensive unit: Awake collects the parent object's colliders and systems and
 * registers its data with the GameManager, and Initialize, called once the unit is placed, enables
 * colliders, initializes the range script, raises initDUnit and starts polling for enemies every
 * half second. Incoming damage goes through TakeDamage, where an active shield blocks normal and
 * sonic hits but EMP always lands and also suspends sight checks for a while. Upgrades take an
 * item from the store inventory and run timed effects, and every pooled object they borrow is
 * tracked in one list. ResetToDefaults returns those objects and restores the unit's defaults so
 * it can be used again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;
using Soomla.Store.norlavia;

public class DefenseUnit : MonoBehaviour, IReset, IDamageType, IInitialize, IPreDeath
{
    public delegate void InformDeath(GameObject DUnit);

    public delegate void InitDUnit(GameObject DUnit, DefenseUnit DUnitScript);

    public delegate void UpgradeConsumed(GameObject DUnit, UpgradeType upgType);

    public enum UpgradeType
    {
        DoubleDamage,
        DoubleRate,
        Shield
    }

	/// <summary>
	/// Every sprite here is tinted with empColor while an EMP effect runs and set back to white
	/// afterwards and on reset.
	/// </summary>
	[Header("Sprites List")]
	[SerializeField]
	public List<tk2dSprite> spritesList = new List<tk2dSprite> ();

	/// <summary>
	/// Root object that holds DefenseSystem, DamageSystem, DeathSystem and ObjectData; its children
	/// supply the colliders, and it is the object rotated when following a target.
	/// </summary>
	public GameObject parent;
    public LayerMask enemyMask;
    public RangeSightSystem rangeSightScript;
    public RangeForExplosives rangeForExplosives;
    public bool isExplosive;
    public bool enemyInSight = false;
    public bool enemyInsideDG = false;
    /// <summary>
    /// Cleared by Initialize and set again by ResetToDefaults.
    /// </summary>
    public bool notYetPlaced = true;
    public bool motherShipInSight;
    /// <summary>
    /// Loop condition for CheckForEnemies; setting it false on level failure or reset ends the
    /// polling loop.
    /// </summary>
    bool canCheck = true;
    /// <summary>
    /// Stays at 3 unless a survival crash overwrites it with the enemy's XP value, capped at 10.
    /// </summary>
    private int penaltyOnCrash = 3;
    /// <summary>
    /// Light blue tint, with each channel given as a 0–255 value divided by 255.
    /// </summary>
    Color empColor = new Color(105.0f/255.0f, 185.0f/255.0f, 1f, 1f);

    DefenseSystem defense;
    DeathSystem death;
    DamageSystem damage;
    ObjectData objData;
    UnitParameters unitParams;
    GameManager gameManager;
    Collider2D[] colliderArray;
    public List<Collider2D> Colliders;
    Transform RootTransform;
    GameObject rangeEdge;

    /// <summary>
    /// Shields and upgrade particle effects taken from GeneralPool, kept here so ResetToDefaults
    /// can return any that are still active.
    /// </summary>
    List<GameObject> usedPoolObjectsInLifeTime = new List<GameObject>();
    bool doubleDamage = false;
    bool doubleRate = false;
    bool shield = false;
    /// <summary>
    /// Handle to the running LockOntoTarget coroutine, kept so a new target stops the old follow
    /// loop first.
    /// </summary>
    Coroutine SM_CurrentTargetFollow;
    Shield shieldScript;
    /// <summary>
    /// Non-null while an EMP effect is running, which stops a second EMP from starting an
    /// overlapping effect.
    /// </summary>
    Coroutine empEffectCoroutine;

    /// <summary>
    /// While true, CheckForEnemy returns early, so enemyInSight stays false for the whole EMP.
    /// </summary>
    bool _UnderEMP;

    public static event InformDeath informDeath;
    public static event InitDUnit initDUnit;
    public static event UpgradeConsumed upgradeConsumed;

    public static event Action<GameObject> empDamage;

    public bool isDoubleDamage
    {
        get
        {
            return doubleDamage;
        }
    }

    public bool isDoubleRate
    {
        get
        {
            return doubleRate;
        }
    }

    public bool isShield
    {
        get
        {
            return shield;
        }
        set
        {
            shield = value;
        }
    }

    public Shield ShieldScript
    {
        get
        {
            return shieldScript;
        }
        set
        {
            shieldScript = value;
        }
    }

    public UnitParameters UnitParams
    {
        get
        {
            return unitParams;
        }
    }

    public DamageSystem damageSystem
    {
        get
        {
            return damage;
        }
    }

    public GameObject RangeEdge
    {
        get
        {
            return rangeEdge;
        }
    }

    /// <summary>
    /// Copies the child colliders into Colliders so they can be switched on and off together.
    /// isExplosive depends only on whether rangeForExplosives was assigned, and OnEnable needs it
    /// set first, which Unity ensures by running Awake before OnEnable.
    /// </summary>
    void Awake()
    {
        Colliders = new List<Collider2D>();
        colliderArray = parent.GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < colliderArray.Length; i++)
        {
            Colliders.Add(colliderArray[i]);
        }

        defense = parent.GetComponent<DefenseSystem>();
        damage = parent.GetComponent<DamageSystem>();
        death = parent.GetComponent<DeathSystem>();
        unitParams = GetComponent<UnitParameters>();
        objData = parent.GetComponent<ObjectData>();

        if (rangeForExplosives != null)
        {
            isExplosive = true;
        }
        else
        {
            isExplosive = false;
        }

		Singleton<GameManager>.Instance.RegisterObjectData (parent, objData);
    }

    /// <summary>
    /// Explosive units learn about enemies from the range-entry event, while other units listen for
    /// the mothership appearing. OnDisable removes handlers using the same flag, so isExplosive
    /// must keep the value set in Awake for each subscription to be removed.
    /// </summary>
    void OnEnable()
    {
        if (isExplosive)
        {
            RangeForExplosives.objectEnteredExplosiveRange += HandleobjectEnteredExplosiveRange;
        }
        else
        {
            Enemy.motherShipAlive += HandlemotherShipAlive;
        }

        GameManager.levelFailed += HandleenemyWon;
        Enemy.motherShipDeath += HandlemotherShipDeath;
    }

    void OnDisable()
    {
        if (isExplosive)
        {
            RangeForExplosives.objectEnteredExplosiveRange -= HandleobjectEnteredExplosiveRange;
        }
        else
        {
            Enemy.motherShipAlive -= HandlemotherShipAlive;
        }

        GameManager.levelFailed -= HandleenemyWon;
        Enemy.motherShipDeath -= HandlemotherShipDeath;

        // Colliders stay off after disabling until Initialize turns them back on.
        disableAllColliders();
    }

    void HandlemotherShipDeath(GameObject obj)
    {
        motherShipInSight = false;
    }

    /// <summary>
    /// Only parents tagged OUnit react, and only once until mothership death or a reset clears
    /// motherShipInSight. The 2 s LeanTween value tween is just a delay on this gameObject, so
    /// LeanTween.cancel in ResetToDefaults also cancels the pending lock-on.
    /// </summary>
    void HandlemotherShipAlive(GameObject motherShip)
    {
        
        if (parent.CompareTag(Tags.TagValues[(int)Tags.GameTags.OUnit]) && !motherShipInSight)
        {
            motherShipInSight = true;
			LeanTween.value (gameObject, 0f, 1f, 2f).setOnComplete (delegate() {
				LockOntoATargetAndFollow (motherShip);
			});
        }
    }

    /// <summary>
    /// Stops the polling loop at its next check and clears the sight flag when the level is lost.
    /// </summary>
    void HandleenemyWon(string levelEndInfo)
    {
        canCheck = false;
        enemyInSight = false;
    }

    /// <summary>
    /// The event is raised for every explosive unit, so only the one whose parent matches dunit
    /// marks an enemy in sight.
    /// </summary>
    void HandleobjectEnteredExplosiveRange(GameObject obj, GameObject dunit)
    {
		if (dunit == parent) {
			enemyInSight = true;
		}
    }

    void Start()
    {
        gameManager = Singleton<GameManager>.Instance;
    }

    /// <summary>
    /// Checks before each half-second wait, so the loop ends at most 0.5 s after canCheck goes
    /// false.
    /// </summary>
    IEnumerator CheckForEnemies()
    {
        while (canCheck)
        {
            CheckForEnemy();
            yield return new WaitForSeconds(0.5f);
        }
    }

    #region Interface IInitialize methods

    /// <summary>
    /// canCheck must be set true before the coroutine starts, because a reset leaves it false and
    /// the loop would otherwise exit at once.
    /// </summary>
    public void Initialize()
    {
        notYetPlaced = false;
        canCheck = true;
        enableAllColliders();
        InitCoreDUnit();

        StartCoroutine(CheckForEnemies());
    }

    /// <summary>
    /// A unit uses rangeSightScript if it has one, and rangeForExplosives otherwise. The immediate
    /// CheckForEnemy sets enemyInSight before initDUnit listeners run.
    /// </summary>
    public void InitCoreDUnit()
    {
        if (rangeSightScript != null)
        {
            rangeSightScript.Initialize();
        }
        else if (rangeForExplosives != null)
        {
            rangeForExplosives.Initialize();
        }

        CheckForEnemy();
        initDUnit(parent, this);
    }

    #endregion

    void enableAllColliders()
    {
        for (int i = 0; i < Colliders.Count; i++)
        {
            Colliders[i].enabled = true;
        }
    }

    void disableAllColliders()
    {
        for (int i = 0; i < Colliders.Count; i++)
        {
            Colliders[i].enabled = false;
        }
    }

    /// <summary>
    /// Only enemy contacts count, and units whose own object is tagged Explosive or DUnit ignore
    /// them. Without a shield, Normal mode simply kills the unit, while Survival first sets the
    /// penalty from the enemy's XP value, for example 25 XP gives a penalty of 10 and 7 XP gives 7.
    /// With a shield, the shields are destroyed and the colliders stay off for one second, giving
    /// brief immunity to further crashes.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.Enemy]))
        {
            if (gameObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.Explosive]) || gameObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.DUnit]))
            {
                return;
            }

            if (!isShield)
            {
                if (CurrentGame.currentGameType == GameManager.GameType.Normal)
                {
                    KillIt();
                }
                else if (CurrentGame.currentGameType == GameManager.GameType.Survival)
                {
                    penaltyOnCrash = Singleton<EnemyDetails>.Instance.SM_GetXpGainForEnemy(col.gameObject.name);
                    if (penaltyOnCrash > 10)
                        penaltyOnCrash = 10;
                    KillIt(true);
                }
            } 
            else
            {
                disableAllColliders();
                shieldScript.KillShields();
                StartCoroutine(AutoEnableColliders());
            }
        }

    }

    IEnumerator AutoEnableColliders()
    {
        yield return new WaitForSeconds(1);
        enableAllColliders();
    }

    /// <summary>
    /// Casts a line from the unit to its range edge object against enemyMask, and any enemy
    /// collider on that line counts as in sight. Explosive units skip this because the range-entry
    /// event sets their flag instead. It also refreshes the cached rangeEdge returned by RangeEdge.
    /// </summary>
    public void CheckForEnemy()
    {
        if (isExplosive || rangeSightScript == null || _UnderEMP)
            return;
        rangeEdge = rangeSightScript.RangeEdgeObject;
        if (Physics2D.Linecast(transform.position, rangeSightScript.RangeEdgeObject.transform.position, enemyMask).collider != null)
        {
            enemyInSight = true;
        }
        else
        {
            enemyInSight = false;
        }
            
    }

    #region DamageType methods

    /// <summary>
    /// duration is only used for EMP; unrecognised damage types reduce defense even when a shield
    /// is up.
    /// </summary>
    public void TakeDamage(DamageSystem.DamageType type, float duration, int totalDamage)
    {
        switch (type)
        {
            case DamageSystem.DamageType.Normal:
                TakeNormalDamage(totalDamage);
                break;
            case DamageSystem.DamageType.EMP:
                TakeEMPDamage(duration, totalDamage);
                break;
            case DamageSystem.DamageType.Sonic:
                TakeSonicDamage(totalDamage);
                break;
            default:
                defense.DecreaseDefense(totalDamage, objData);
                break;
        }
    }

    /// <summary>
    /// A shield absorbs the whole hit, so no defense is lost.
    /// </summary>
    void TakeNormalDamage(int dmgPts)
    {
        if (!isShield)
        {
            defense.DecreaseDefense(dmgPts, objData);
        }
    }

    void TakeSonicDamage(int totDamage)
    {
        if (!isShield)
        {
            defense.DecreaseDefense(totDamage, objData);
        }
    }

    /// <summary>
    /// EMP damage ignores the shield. A second EMP during an active effect only deals damage and
    /// does not extend or restart the effect.
    /// </summary>
    void TakeEMPDamage(float dur, int totDmg)
    {
        defense.DecreaseDefense(totDmg, objData);
        if (empEffectCoroutine == null)
            empEffectCoroutine = StartCoroutine(EMPEffect(dur));
    }

    /// <summary>
    /// Waits one frame, then announces the EMP, tints the sprites and blinds the unit for dur
    /// seconds. Clearing the handle before restoring the colour lets the next EMP start a new
    /// effect.
    /// </summary>
    IEnumerator EMPEffect(float dur)
    {
        yield return null;

        if (empDamage != null)
        {
            empDamage(parent);
        }
        
        ColorSprites(empColor);
        _UnderEMP = true;
        enemyInSight = false;
        yield return new WaitForSeconds(dur);
        _UnderEMP = false;
        empEffectCoroutine = null;

        ColorSprites(Color.white);
    }

    void ColorSprites(Color col)
    {
		for (int i = 0; i < spritesList.Count; i++)
        {
			spritesList [i].color = col;
        }
    }

    #endregion

    /// <summary>
    /// Tells informDeath listeners about the unit before it dies.
    /// </summary>
    public void PreDeath()
    {
        informDeath(parent);
    }

    /// <summary>
    /// A penalty is scored and shown only for a crash in Survival; death.Die then handles the death
    /// itself in every case.
    /// </summary>
    public void KillIt(bool isCrashWithEnemy = false)
    {
        if (CurrentGame.currentGameType == GameManager.GameType.Survival && isCrashWithEnemy)
        {
            Singleton<SurvivalModeManager>.Instance.AddPenaltyToScore(penaltyOnCrash);
            Singleton<UISystem>.Instance.ShowFXText3D("Penalty: " + penaltyOnCrash, gameObject.transform.position, Color.red, 2.5f, 55);
        }
        death.Die();
    }

    #region Upgrade methods

    public void HandleUpgradeUnit(string upgradeName, int duration)
    {
        UpgradeUnit(upgradeName, duration);
    }

    /// <summary>
    /// Unknown IDs do nothing. If the unit is inactive, no effect starts and no inventory item is
    /// taken, because TakeItem is called inside the effect methods, yet upgradeConsumed is still
    /// raised.
    /// </summary>
    void UpgradeUnit(string upgradeID, int duration)
    {
        switch (upgradeID)
        {
            case "double_damage_upg":
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(DoubleDamage(duration));
                }
                if (upgradeConsumed != null)
                {
                    upgradeConsumed(gameObject, UpgradeType.DoubleDamage);
                }
                break;
            case "double_rate_upg":
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(DoubleRateOfFire(duration));
                }
                if (upgradeConsumed != null)
                {
                    upgradeConsumed(gameObject, UpgradeType.DoubleRate);
                }
                break;
            case "shield_upg":
                if (gameObject.activeInHierarchy)
                {
                    ShieldItUp(duration);
                }
                if (upgradeConsumed != null)
                {
                    upgradeConsumed(gameObject, UpgradeType.Shield);
                }
                break;
        }
    }


    public void RepairUnit()
    {
        defense.ResetHealth();
    }

    /// <summary>
    /// Takes one Double Damage item from the inventory, turns on the unit's double damage, shows
    /// text, particles and sound, and reverts after duration seconds. Unity stops coroutines when
    /// the object is deactivated, so in that case the end step never runs and ResetToDefaults
    /// clears the flag instead.
    /// </summary>
    IEnumerator DoubleDamage(int duration)
    {
        doubleDamage = true;

        StoreInventory.TakeItem(Singleton<StoreInfoLocal>.Instance.UpgradesID[StoreAssets.NameConstants.DoubleDamageUPG.ToString()], 1);
        
        unitParams.StartDoubleDamage();

        //Show UIText
        Singleton<UISystem>.Instance.ShowFXText3D("Double Damage", gameObject.transform.position, Color.white, 2.5f, 55);

        //Enable Upgrade Particle
        AddUpgradeEffect(gameManager.constants.DoubleDamageColor, duration);

        Singleton<AudioManager>.Instance.PlayAudioClip("weapon_powerup", 0.6f, false, false, LeanTweenType.linear);

        yield return new WaitForSeconds(duration);

        unitParams.EndDoubleDamage();
        doubleDamage = false;
        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_DD_USED", 1);
        yield return null;
    }

    /// <summary>
    /// Same sequence as DoubleDamage, applied to rate of fire with its own inventory item and stat.
    /// </summary>
    IEnumerator DoubleRateOfFire(int duration)
    {
        doubleRate = true;

        StoreInventory.TakeItem(Singleton<StoreInfoLocal>.Instance.UpgradesID[StoreAssets.NameConstants.DoubleRateUPG.ToString()], 1);
        unitParams.StartDoubleRate();

        //Show UIText
        Singleton<UISystem>.Instance.ShowFXText3D("Double Rate Of Fire", gameObject.transform.position, Color.white, 2.5f, 55);

        //Enable Upgrade Particle
        AddUpgradeEffect(gameManager.constants.DoubleRateOfFireColor, duration);

        Singleton<AudioManager>.Instance.PlayAudioClip("weapon_powerup", 0.6f, false, false, LeanTweenType.linear);


        yield return new WaitForSeconds(duration);

        unitParams.EndDoubleRate();
        doubleRate = false;
        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_DR_USED", 1);
        yield return null;
    }

    /// <summary>
    /// Places a pooled shield on the parent's position and rotation, initializes it with this unit
    /// and the duration, and tracks it for return on reset.
    /// </summary>
    void ShieldItUp(int duration)
    {
        
        GameObject toShieldObj = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.WeaponShield, "Shield");

        StoreInventory.TakeItem(Singleton<StoreInfoLocal>.Instance.UpgradesID[StoreAssets.NameConstants.ShieldUPG.ToString()], 1);
        Singleton<AudioManager>.Instance.PlayAudioClip("weapon_shield", 0.6f, false, false, LeanTweenType.linear);
        toShieldObj.transform.position = parent.transform.position;
        toShieldObj.transform.rotation = parent.transform.rotation;
        toShieldObj.GetComponent<Shield>().Initialize(20000, duration, this);

        usedPoolObjectsInLifeTime.Add(toShieldObj);

        Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_SHIELD_USED", 1);
    }

    /// <summary>
    /// The pooled particle effect is parented to the unit at zero local offset so it moves with it,
    /// and is tinted before it is scheduled to end.
    /// </summary>
    void AddUpgradeEffect(Color effectColor, int lifeTime)
    {
		GameObject upgradeEffect = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.FX, "UpgradeEffect");

        usedPoolObjectsInLifeTime.Add(upgradeEffect);

        upgradeEffect.transform.parent = parent.transform;
        upgradeEffect.transform.localPosition = new Vector3(0, 0, 0);

        ParticleSystem effectPS = upgradeEffect.GetComponent<ParticleSystem>();
        effectPS.startColor = effectColor;

        StartCoroutine(AutoEndUpgradeEffect(upgradeEffect, lifeTime, effectPS));
    }

    /// <summary>
    /// Stops emission first, then waits one second so the remaining particles can fade before the
    /// object goes back to the pool and leaves the tracking list.
    /// </summary>
    IEnumerator AutoEndUpgradeEffect(GameObject upgradeEffect, int afterSeconds, ParticleSystem effectPS)
    {
        yield return new WaitForSeconds(afterSeconds);
        effectPS.Stop();

        yield return new WaitForSeconds(1);
        Singleton<GeneralPool>.Instance.returnItemToPool(upgradeEffect);
        usedPoolObjectsInLifeTime.Remove(upgradeEffect);
    }

    /// <summary>
    /// Returns only objects that are still active and then empties the list whatever their state.
    /// </summary>
    void ReturnActiveUsedPoolObjects()
    {
        for (int i = 0; i < usedPoolObjectsInLifeTime.Count; i++)
        {
            if (usedPoolObjectsInLifeTime[i].activeInHierarchy)
                Singleton<GeneralPool>.Instance.returnItemToPool(usedPoolObjectsInLifeTime[i]);
        }
        usedPoolObjectsInLifeTime.Clear();
    }

    #endregion

    /// <summary>
    /// Called when a shield finishes, so ResetToDefaults will not return that shield to the pool.
    /// </summary>
    public void ShieldEnded(GameObject shieldObj)
    {
        if (usedPoolObjectsInLifeTime.Contains(shieldObj))
        {
            usedPoolObjectsInLifeTime.Remove(shieldObj);
        }
    }

    #region DEFENSE_UNIT_FOLLOW_TARGET
    /// <summary>
    /// Turns the parent toward the target over 0.5 s, then points it straight at the target,
    /// rescans the range and replaces any earlier follow loop.
    /// </summary>
    public void LockOntoATargetAndFollow(GameObject target)
    {
        if (rangeSightScript == null)
            return;

        VELTEREL_Utilities.LookAt2D(parent, target, 0.5f, delegate() {
            parent.transform.up = (target.transform.position - parent.transform.position).normalized;
            rangeSightScript.ReScanRange();
            if (SM_CurrentTargetFollow != null)
            {
                StopCoroutine(SM_CurrentTargetFollow);
            }
            SM_CurrentTargetFollow = StartCoroutine(LockOntoTarget(target));
        });
    }
    /// <summary>
    /// Re-aims every 0.5 s while the target is active; once it is gone, the handle is cleared and
    /// the unit rotates back.
    /// </summary>
    IEnumerator LockOntoTarget(GameObject target)
    {
        while (target.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.5f);
            if (target.activeInHierarchy)
            {
                parent.transform.up = (target.transform.position - parent.transform.position).normalized;
            }
        }

        SM_CurrentTargetFollow = null;
        ResetRotation();
    }
    /// <summary>
    /// Rescans the range only after the rotation back to zero has finished, so the scan uses the
    /// restored facing.
    /// </summary>
    public void ResetRotation()
    {
        LeanTween.rotateLocal(parent, Vector3.zero, 0.5f).setOnComplete(delegate() {
            rangeSightScript.ReScanRange();
        });
    }
    #endregion

    /// <summary>
    /// Cancels tweens on this object, including a pending mothership lock-on, and stops polling. It
    /// then returns borrowed pool objects and restores rotation, health, parameters, shield, EMP
    /// state and sprite colour. The coroutine handles are cleared here, not stopped.
    /// </summary>
    public void ResetToDefaults()
    {
		LeanTween.cancel (gameObject);
        
        canCheck = false;
        notYetPlaced = true;
        enemyInSight = false;
        enemyInsideDG = false;
        doubleRate = false;
        doubleDamage = false;

        ReturnActiveUsedPoolObjects();

        parent.transform.rotation = Quaternion.Euler(Vector3.zero);
        defense.ResetHealth();
        unitParams.ResetParameters();
        shieldScript = null;
        isShield = false;
        motherShipInSight = false;

        _UnderEMP = false;
        empEffectCoroutine = null;
        SM_CurrentTargetFollow = null;

        ColorSprites(Color.white);
    }

    
}
