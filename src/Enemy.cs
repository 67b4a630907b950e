/*
 * Drives one enemy taken from the pool. Initialize sends it down its lane through its Rigidbody2D
 * and starts each ability its flags enable (shield, mothership broadcast, lane shifts, head start,
 * shooting), each in its own coroutine. Hits arrive through TakeDamage, which routes each damage
 * type either to the defense component or to the attached shield; fire and EMP run timed
 * coroutines that share the burn and EMP fields. PreDeath stops every coroutine and settles fire
 * spread, survival XP, shield cleanup and the death event, and ResetToDefaults then restores the
 * values captured in Awake so the object can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof(DamageSystem))]
[RequireComponent(typeof(DefenseSystem))]
[RequireComponent(typeof(DeathSystem))]
public class Enemy : MonoBehaviour,IReset,IDamageType, IPreDeath {
	
	/// <summary>
	/// Magnitude of the velocity along -transform.up. Awake copies it into originalSpeed, which EMP
	/// recovery and ResetToDefaults restore.
	/// </summary>
	public float speed = 0.1f;
	public bool isMotherShip;
	public tk2dSprite enemySprite;
	
	/// <summary>
	/// Delay before each shooting round in StartShooting. A round fires once from every entry in
	/// WeaponAmmoSpawnPoints, one frame apart.
	/// </summary>
	public float ShootFrequencyInSeconds;
	
	public ParticleSystem fireEffectParticles;
	public float weaponSpeed;
	
	public bool canFire;	
	/// <summary>
	/// When true, a round fires only if a linecast from the enemy to its lane target hits the
	/// defense-unit mask. When false, every round fires.
	/// </summary>
	public bool fireIfPresent = true;
	[Header("Weapon Ammo")]
	[SerializeField][HideInInspector]
	private GameObject WeaponAmmo;
	
		
	public bool isShieldedAtStart;
	[Header("Shield Params")]

    [SerializeField][HideInInspector]
    private GameObject shieldPrefab;
	[SerializeField][HideInInspector]
	private int shieldHealth;
	
	
	/// <summary>
	/// When set, NearDeath rolls shieldNDEChance through GetChance and, on success, raises a shield
	/// from the NDE prefab with shieldNDEHealth.
	/// </summary>
	public bool isShieldAtNearDeath;
	[Header("Shield at NDE")]
	[SerializeField][HideInInspector]
	private GameObject shieldNDEPrefab;
	[SerializeField][HideInInspector]
	private int shieldNDEHealth;
	[SerializeField][HideInInspector]
	private int shieldNDEChance;
	
	/// <summary>
	/// laneShiftChance decides once, in Initialize, whether shifting starts at all. laneShiftCount
	/// caps how many shifts follow.
	/// </summary>
	public bool canShiftLanes;
	[Header("Lane Shift Params")]
	[SerializeField][HideInInspector]
	private int laneShiftChance;
	[SerializeField][HideInInspector]
	private int laneShiftCount;
	[SerializeField][HideInInspector]
	private GameObject shiftLaneFXPrefab;
	
	/// <summary>
	/// headStartChance is compared with a roll of 0 to 100 inclusive. A value of 100 always
	/// triggers, and 0 still triggers on a roll of 0.
	/// </summary>
	public bool headStart;
	[Header("Head Start Params")]
	[SerializeField][HideInInspector]
	private int headStartChance;
	
    [Header("Ammo Spawn Points")]
    public List<GameObject> WeaponAmmoSpawnPoints;

 	/// <summary>
 	/// Inspector value of canFire, kept because EMP switches canFire off for the length of the
 	/// effect.
 	/// </summary>
 	private bool canFireOriginal;
    private GameObject currentDefendingUnit;
	private GameObject currentLane;
	
	private float originalSpeed;
	private GameObject target;
	/// <summary>
	/// Set true in OnEnable and false in PreDeath. The mothership broadcast and shooting loops exit
	/// once it goes false.
	/// </summary>
	private bool alive = false;
	/// <summary>
	/// Set by the level-failed event. It ends shooting and suppresses lane shifts, and
	/// ResetToDefaults clears it.
	/// </summary>
	private bool levelLost = false;
	
	private Vector3 dir;
	private float angle;
	
	
	private bool shield = false;
	private Shield shieldScript = null;
	private GameObject ShieldObj = null;

    private ParticleSystem headStartFX;
    public delegate void EnemyDeath(int enemyHashCode, GameObject enemy, GameObject currentLane);
    public static event EnemyDeath enemyDeath;

    public static event System.Action<GameObject> motherShipAlive;
    public static event System.Action<GameObject> motherShipDeath;
    
    #region Shield Properties
    /// <summary>
    /// Read by TakeNormalDamage, TakeSonicDamage and CrashWithWeapon to choose between hitting the
    /// shield and hitting defense. Enemy itself only ever clears it, in ResetToDefaults.
    /// </summary>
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

    public GameObject ShieldObject
    {
        get
        {
            return ShieldObj;
        }
        set
        {
            ShieldObj = value;
        }
    }
    #endregion

    #region IDamagePlayerProperty
    [SerializeField][HideInInspector]
    private DefenseSystem _defense;
    [SerializeField][HideInInspector]
    private DeathSystem _death;
    [SerializeField][HideInInspector]
    private DamageSystem _damage;
    [HideInInspector][SerializeField]
    private ObjectData _objData;
    [SerializeField][HideInInspector]
    private Collider2D _col;
    [SerializeField][HideInInspector]
    private Rigidbody2D _rb2d;

    public DefenseSystem Defense
    {
        get { return _defense; }
        set { _defense = value;}
    }

    public DeathSystem Death
    {
        get { return _death; }
        set { _death = value; }
    }

    public DamageSystem Damage
    {
        get { return _damage; }
        set { _damage = value;}
    }

    public Rigidbody2D RB2D
    {
        get { return _rb2d; }
        set { _rb2d = value; }
    }

    public Collider2D Col2D
    {
        get { return _col; }
        set { _col = value;}
    }

    public ObjectData ObjData
    {
        get { return _objData; }
        set { _objData = value; }
    }

    public bool IsMothership
    {
        get { return isMotherShip; }
    }
    #endregion

    void Awake()
    {
        originalSpeed = speed;
        canFireOriginal = canFire;

        // Done in Awake, so it runs once per instance rather than on every reuse from the pool.
        Singleton<GameManager>.Instance.RegisterObjectData(gameObject,_objData);
    }

	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps an inactive pooled enemy from reacting
	/// to these static events.
	/// </summary>
	void OnEnable()
	{
        DefenseUnit.informDeath += HandleinformDeath;
        GameManager.levelFailed += HandleenemyWon;
        DefenseSystem.objectNearingDeath += HandleobjectNearingDeath;
		alive = true;

	}
	
	void OnDisable()
	{
        DefenseUnit.informDeath -= HandleinformDeath;
        GameManager.levelFailed -= HandleenemyWon;
        DefenseSystem.objectNearingDeath -= HandleobjectNearingDeath;
		
	}

    /// <summary>
    /// objectNearingDeath is broadcast for any object, so only the event for this enemy goes on to
    /// NearDeath.
    /// </summary>
    void HandleobjectNearingDeath(GameObject obj)
    {
        if (obj == this.gameObject)
        {
            NearDeath();
        }
    }

	void HandleenemyWon (string levelEndInfo)
	{
        _rb2d.velocity = Vector2.zero;
		levelLost = true;
	}
	

    void HandleinformDeath(GameObject DUnit)
    {
        if (DUnit == currentDefendingUnit)
        {
            currentDefendingUnit = null;
        }
    }
	
	/// <summary>
	/// The lane string resolves to both the lane object and its target, which StartShooting's
	/// linecast aims at. The velocity is set before the abilities start because HeadStart scales
	/// whatever velocity is current at that moment.
	/// </summary>
	public void Initialize(string lane, EnemySpawner spawner)
	{		
		currentLane = Singleton<GameManager>.Instance.constants.GetLane(lane);
		target = Singleton<GameManager>.Instance.constants.GetLaneTarget(lane);

        // Restored because PreDeath disables the collider, and so does a lane shift.
        _col.enabled = true;
		//Move towards the defenser
        _rb2d.velocity = -transform.up * speed;

        #region Enemy Abilities

        if (isShieldedAtStart)
        {
            ShieldItUp(shieldPrefab, shieldHealth);
        }

        if (isMotherShip)
        {
            StartCoroutine( BroadcastMotherShipSignal());
        }

        if (canShiftLanes)
        {
            CheckForShiftingLanes();
        }

        if (headStart)
        {
            CheckForHeadStart();
        }

        if (canFire)
		{
            FireThoseGuns();
		}

        #endregion
	}

    void Lost()
    {
        Singleton<GameManager>.Instance.LevelFailedEvent(); 
    }
	
	void OnTriggerEnter2D(Collider2D other)
	{	
		// Contact with an OUnit-tagged object starts a crash, and contact with the planet fails
		// the level.
		if(other.gameObject.CompareTag(Tags.TagValues[(int)Tags.GameTags.OUnit]))
		{
			StartCoroutine( CrashWithWeapon(other.gameObject));	
		}
        else if(other.CompareTag("Planet2D"))
        {
            Lost();
        }
	}	
	
	/// <summary>
	/// Any shield already attached goes back to the pool first, so only one is parented at a time.
	/// If the pool returns null, the enemy is left without a shield object.
	/// </summary>
	void ShieldItUp(GameObject shield, int sh)
	{
		if(ShieldObj != null)
		{
			
			Singleton<GeneralPool>.Instance.returnItemToPool(ShieldObj);
		}
		
		ShieldObj = Singleton<GeneralPool>.Instance.getItemFromPool(shield.tag, shield.name);
		if(ShieldObj!=null)
		{
			Shield ShieldUn = ShieldObj.GetComponent<Shield>();
			ShieldObj.transform.SetParent(this.gameObject.transform);
			ShieldObj.transform.rotation = transform.rotation;
			ShieldObj.transform.localPosition = Vector3.zero;
			ShieldUn.Initialize(sh, this);
		}
	}

    #region IEnumerators
    /// <summary>
    /// Raises motherShipAlive every half second while alive. PreDeath's StopAllCoroutines also ends
    /// this loop.
    /// </summary>
    IEnumerator BroadcastMotherShipSignal()
    {
        while (alive)
        {
            if (motherShipAlive != null)
            {
                motherShipAlive(this.gameObject);
            }

            yield return new WaitForSeconds(0.5f);
        }

    }
	
	/// <summary>
	/// Marks a survival-mode crash taken without a shield. If death follows within the 0.75 second
	/// window, PreDeath shows +0 XP and adds nothing to the buffer.
	/// </summary>
	bool isCrashWithWeaponWithoutShields = false;
	IEnumerator CrashWithWeapon(GameObject weapon)
	{
		// Damage is applied one frame after the trigger callback rather than inside it.
		yield return null;

		if(!isShield)
		{
			if(!isMotherShip)
			{
				if(CurrentGame.currentGameType == GameManager.GameType.Survival)
				{
                    isCrashWithWeaponWithoutShields = true;
					// Unshielded crash damage is 200 for a normal enemy in survival and 400 in
					// other modes; a mothership takes 100, always as Normal damage.
					_damage.RecieveDamage(200, _objData, DamageSystem.DamageType.Normal);
				}
				else
				{
					_damage.RecieveDamage(400, _objData, DamageSystem.DamageType.Normal);
				}
			}
			else
			{
				_damage.RecieveDamage(100, _objData, DamageSystem.DamageType.Normal);
			}
            // If the enemy survives, the flag clears after 0.75 s. If it dies first, PreDeath
            // stops this coroutine and ResetToDefaults clears the flag later.
            yield return new WaitForSeconds(0.75f);
            isCrashWithWeaponWithoutShields = false;
		}
		else
		{
			
			// A shielded normal enemy loses its whole shield on a crash, while a mothership's
			// shield only takes 100.
			if(!isMotherShip)
			{
				shieldScript.KillShields();
			}
			else
			{
                ShieldScript.DealDamage(100);
			}
		}
    }
    #endregion

    public void FireThoseGuns()
    {
        StartCoroutine(StartShooting());               
    }

    public void KillIt()
    {
        _death.Die();
    }
	
	#region SpecialEffects
	/// <summary>
	/// Only Normal damage is diverted to a shield. Mega, Fire, EMP and EMPMega go straight to
	/// defense, and Sonic against a shielded mothership does nothing. duration is used only by
	/// Fire, EMP and EMPMega.
	/// </summary>
	public void TakeDamage (DamageSystem.DamageType type, float duration, int totalDamage)
    {
		switch(type)
		{
			case DamageSystem.DamageType.Normal:
				TakeNormalDamage(totalDamage);
				break;
			
			case DamageSystem.DamageType.Fire:
                StartCoroutine(TakeFireDamage(totalDamage, duration));
				break;
			
			case DamageSystem.DamageType.EMP:
                StartCoroutine(TakeEMPDamage(totalDamage, duration));
				break;
			
			case DamageSystem.DamageType.Sonic:
                TakeSonicDamage(totalDamage);
				break;
			
			case DamageSystem.DamageType.Mega:
                TakeMegaDamage(totalDamage);
				break;

            case DamageSystem.DamageType.EMPMega:
                StartCoroutine(TakeMegaEMPDamage(totalDamage, duration));
                break;

			default:
				_defense.DecreaseDefense(totalDamage, ObjData);
				break;
		}

	}

	private void TakeMegaDamage(int dmgPts)
	{
		_defense.DecreaseDefense(dmgPts, ObjData);
	}
	
	private void TakeNormalDamage(int dmgPts)
	{
		if(!isShield)
		{
            _defense.DecreaseDefense(dmgPts, ObjData);
		}
		else
		{
            shieldScript.DealDamage(dmgPts);
		}
	}
	
    /// <summary>
    /// While burning, death spreads fireDmgPts of fire damage to nearby enemies. FireDamageEffect
    /// clears both fields when the burn ends.
    /// </summary>
    bool isOnFire = false;
    int fireDmgPts = 0;
    
	IEnumerator TakeFireDamage (int totalDamage, float duration)
	{
        if (gameObject.activeInHierarchy)
        {
            // Damage is split into five ticks rounded up, the first applied immediately. For
            // example, total 12 over 2 s gives ceil(2.4) = 3 per tick every 0.4 s, or 15 in all.
            int cycles = 5;  

            int damageAtEachCycle = Mathf.CeilToInt(totalDamage / (cycles * 1.0f));
            float durationOfEachCycle = duration / cycles;

            if (!fireEffectParticles.isPlaying)
        	{
                fireEffectParticles.Play(true);
        	}

        	// A new burn restarts the effect timer so the flames last the full new duration. The
        	// earlier damage loop keeps running, so overlapping burns stack their ticks.
        	if (fireEffectCoroutine != null && gameObject.activeInHierarchy)
        	{
                StopCoroutine(fireEffectCoroutine);  
        	}

            

            fireEffectCoroutine = StartCoroutine(FireDamageEffect(fireEffectParticles, duration));
            isOnFire = true;
            // Integer division, so a total of 15 spreads as 7.
            fireDmgPts = totalDamage / 2;

            for (int i=0; i<cycles; ++i)
            {
                _defense.DecreaseDefense(damageAtEachCycle, _objData);
                yield return new WaitForSeconds(durationOfEachCycle);
            }
        }
    }

    void CheckForNearbyEnemiesAndDealFireDamage(int dmgPts)
    {
        // Searches a 0.5 unit radius on the enemy mask. Every collider other than this enemy's own
        // receives a 4 second Fire hit through DamageSystem.
        Collider2D[] results = Physics2D.OverlapCircleAll(transform.position, 0.5f, Singleton<GameManager>.Instance.constants.enemyMask);
        for (int i = 0; i < results.Length; ++i)
        {
            if (results[i].gameObject != this.gameObject)
            {
                _damage.CauseDamage(dmgPts, results[i].gameObject, DamageSystem.DamageType.Fire, 4f);
            }
        }
    }
	
	IEnumerator TakeEMPDamage(int totalDamage, float duration)
	{
       if (gameObject.activeInHierarchy)
       {
           // Only one EMP effect runs at a time: hits during it still deal damage but do not
           // extend it. Ordinary EMP never freezes a mothership.
           if (empEffectCoroutine == null)
           {
			   if(!isMotherShip)
			   {               
			   		empEffectCoroutine = StartCoroutine(EMPEffect(duration));
			   }
           }

		    _defense.DecreaseDefense(totalDamage, _objData);

           yield return null;
       }
	}

	IEnumerator TakeMegaEMPDamage(int totalDamage, float duration)
	{
		if (gameObject.activeInHierarchy)
		{
                // Unlike plain EMP, there is no mothership check here, so EMPMega freezes
                // motherships too.
                if (empEffectCoroutine == null)
                {
                    empEffectCoroutine = StartCoroutine(EMPEffect(duration));
                }

                _defense.DecreaseDefense(totalDamage, _objData);

                yield return null;
		}
    }
	
	/// <summary>
	/// A shielded mothership takes no Sonic damage at all, and its shield is not hit either.
	/// </summary>
	void TakeSonicDamage(int totalDamage)
	{
		if(isMotherShip)
		{
			if(!isShield)
			{
				_defense.DecreaseDefense(totalDamage, _objData);
			}
		}
		else
		{
			_defense.DecreaseDefense(totalDamage, _objData);
		}
	}

    Coroutine fireEffectCoroutine;
    IEnumerator FireDamageEffect(ParticleSystem ps, float duration)
    {
        yield return new WaitForSeconds(duration);
        isOnFire = false;
        fireDmgPts = 0;
        ps.Stop(true);
        fireEffectCoroutine = null;        
    }

    Color empColor = new Color(0.4117647f, 0.7254902f, 1f,1f);
    Coroutine empEffectCoroutine;
    IEnumerator EMPEffect(float duration)
    {
        enemySprite.color = empColor;
        // The enemy stops and cannot fire for the duration. Recovery resets speed to
        // originalSpeed, so any speed change made during the effect is lost.
        _rb2d.velocity = -transform.up * 0;
        canFire = false;
        yield return new WaitForSeconds(duration);
        // Firing is restored only for enemies whose inspector value allowed it.
        if (canFireOriginal)
        {
            canFire = true;
        }
        enemySprite.color = Color.white;
        speed = originalSpeed;
        _rb2d.velocity = -transform.up * speed;
        empEffectCoroutine = null;
    }
    Coroutine sonicEffectCoroutine;
    #endregion

	#region Fire Weapon
    /// <summary>
    /// Each pass waits first, so the first round comes ShootFrequencyInSeconds after Initialize. A
    /// new round is not started once the enemy dies or the level is lost.
    /// </summary>
    IEnumerator StartShooting ()
    {
        while (alive && !levelLost)
        {
            yield return new WaitForSeconds(ShootFrequencyInSeconds);

            if (canFire && !levelLost)
            {
                // A default hit has a null collider, so with fireIfPresent off the decision falls
                // to the second condition.
                RaycastHit2D hit = new RaycastHit2D();
                if (fireIfPresent)
                {
                    hit = Physics2D.Linecast(transform.position, target.transform.position, Singleton<GameManager>.Instance.constants.dunitMask);
                }
                if (hit.collider != null || fireIfPresent == false)
                {
                    for (int i = 0; i < WeaponAmmoSpawnPoints.Count; ++i)
                    {
                        FireAmmo(WeaponAmmoSpawnPoints[i]);
                        yield return null;
                    }
                }
            }

            yield return null;
        }

    }

    void FireAmmo(GameObject spawnPoint)
	{

        GameObject weapAmmoObj = Singleton<GeneralPool>.Instance.getItemFromPool(WeaponAmmo.tag, WeaponAmmo.name);
        weapAmmoObj.transform.position = spawnPoint.transform.position;
        weapAmmoObj.transform.rotation = spawnPoint.transform.rotation;
        SingleShootAmmo weapAmmo = weapAmmoObj.GetComponent<SingleShootAmmo>();
        weapAmmo.Initialize(false, true, 1, ParticleSystemSimulationSpace.Local);
        // Ammo travels along the spawn point's up vector, so each spawn point's rotation sets its
        // shot direction.
        weapAmmo.SetVelocity(weaponSpeed, spawnPoint.transform.up);


	}
	#endregion

    #region Enemy Abilities

    #region ChangeLane
    void CheckForShiftingLanes()
    {
        if (VELTEREL_Utilities.GetChance(laneShiftChance))
        {
            StartCoroutine(DecideShiftingLanes());
        }
    }
    /// <summary>
    /// Each iteration waits a random whole number of 10 to 14 seconds. Once the level is lost,
    /// shifts are skipped but the loop still counts through.
    /// </summary>
    IEnumerator DecideShiftingLanes()
    {
        for (int i = 0; i < laneShiftCount; ++i)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(10, 15));

            // This if governs the ShiftLanes call below despite the blank line.
            if(!levelLost)

            ShiftLanes();
        }

    }

    /// <summary>
    /// The collider stays off for the whole move. The enemy shrinks to zero in 0.2 s, moves into
    /// the beside lane, resumes speed and grows back over 0.5 s, with the collider re-enabled only
    /// after that. Effects spawn at both the old and new positions.
    /// </summary>
    void ShiftLanes()
    {
        _col.enabled = false;


        GameObject fx = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.FX,shiftLaneFXPrefab.name);
        fx.transform.position = this.transform.position;

        LeanTween.scale(this.gameObject, Vector3.zero, 0.2f).setOnComplete(()=>
        {

            _rb2d.velocity = Vector2.zero;

            GameObject BesideLane = Singleton<GameManager>.Instance.constants.GetBesideLane(currentLane.name);

            // With worldPositionStays false, the local offset and rotation carry over to the new
            // lane, and the velocity follows the new up vector.
            this.transform.SetParent(BesideLane.transform, false);

            currentLane = BesideLane;

            target = Singleton<GameManager>.Instance.constants.GetLaneTarget(BesideLane.name);

            _rb2d.velocity = -transform.up * speed;

        	GameObject fx2 = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.FX,shiftLaneFXPrefab.name);
        	fx2.transform.position = this.transform.position;
        	
			LeanTween.scale(this.gameObject, Vector3.one, 0.5f).setOnComplete(()=>
			{
				
				_col.enabled = true;
				
			});
				
        });
    }

    #endregion

    #region HeadStart
    void CheckForHeadStart()
    {
        // Range with integer bounds excludes the upper one, so the roll is 0 to 100.
        int chance = UnityEngine.Random.Range(0, 101);
        if (chance <= headStartChance)
        {
            headStartFX = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.FX, "HeadStart_FX").GetComponent<ParticleSystem>();
            headStartFX.transform.SetParent(this.gameObject.transform, false);
            headStartFX.Play();
            StartCoroutine(HeadStart());
        }
    }

    IEnumerator  HeadStart()
    {

        // Scales the current velocity ninefold for 2.5 s; for example, speed 0.1 becomes 0.9.
        // Afterwards the velocity is reset to the plain speed.
        _rb2d.velocity = 9 * _rb2d.velocity;

        yield return new WaitForSeconds(2.5f);

        _rb2d.velocity = -transform.up * speed;
        headStartFX.Stop();

       
    }
    #endregion

    #endregion

    #region On Death and Near Death

    /// <summary>
    /// Fire spread runs first, while fireDmgPts is still set. StopAllCoroutines then cuts off burn,
    /// EMP, shooting, lane-shift and head-start coroutines without their closing steps, which is
    /// why ResetToDefaults restores their state.
    /// </summary>
    public void PreDeath()
    {
        if (isOnFire)
        {
            CheckForNearbyEnemiesAndDealFireDamage(fireDmgPts);
        }

        _col.enabled = false;
        alive = false;
        StopAllCoroutines();

        if (isMotherShip)
        {
            if (motherShipDeath != null)
            {
                motherShipDeath(this.gameObject);
            }
        }

        // In survival mode, XP is looked up by the GameObject's name and buffered unless the crash
        // flag is set.
        if (CurrentGame.currentGameType == GameManager.GameType.Survival)
        {
            if(isCrashWithWeaponWithoutShields)
            {
                Singleton<UISystem>.Instance.ShowFXText3D("+0 XP", this.transform.position, Color.red, 2.5f, 55);                
            }
            else
            {
                int xp = Singleton<EnemyDetails>.Instance.SM_GetXpGainForEnemy(this.gameObject.name);
                Singleton<SurvivalModeManager>.Instance.AddXpToBuffer(xp);
                Singleton<UISystem>.Instance.ShowFXText3D("+" + xp + " XP", this.transform.position, Color.green, 3f, 55);
            }
        }

        if (shieldScript != null)
        {
            shieldScript.KillShields();
        }

        if (enemyDeath != null)
        {
            // The GameObject's hash code is passed alongside the object and its lane.
            enemyDeath(this.gameObject.GetHashCode(), this.gameObject, currentLane);
        }

    }


    /// <summary>
    /// Each success calls ShieldItUp, which replaces any shield already attached.
    /// </summary>
    public void NearDeath()
    {
        if (isShieldAtNearDeath && VELTEREL_Utilities.GetChance(shieldNDEChance))
        {
            ShieldItUp(shieldNDEPrefab, shieldNDEHealth);
        }
    }

    #endregion
    
    #region Reset
    /// <summary>
    /// Coroutine handles are nulled because PreDeath stopped their coroutines before they could
    /// clear the handles themselves. Speed, canFire and the colour are restored here since an
    /// interrupted EMP leaves them changed.
    /// </summary>
    public void ResetToDefaults()
    {
        _defense.ResetHealth();
        fireEffectCoroutine = null;
        fireEffectParticles.Stop(true);
        empEffectCoroutine = null;
        canFire = canFireOriginal;
        enemySprite.color = Color.white;
        speed = originalSpeed;
        // A lane-shift tween scales the object to zero and back, so scale is forced to one.
        transform.localScale = new Vector3(1f, 1f, 1f);
        _col.enabled = true;
        shieldScript = null;
        isShield = false;
        isOnFire = false;
        fireDmgPts = 0;

        if(ShieldObj != null)
        {
            Singleton<GeneralPool>.Instance.returnItemToPool(ShieldObj);
        }
        if(headStartFX != null)
        {
            headStartFX.Stop();
        }

        isCrashWithWeaponWithoutShields = false;
        levelLost = false;

    }
    #endregion
}
