using UnityEngine;

/// <summary>
/// Handles damage distribution system.
/// 
/// See ref. of DamageEvent delegate.
/// 
/// </summary>
[RequireComponent(typeof(DefenseSystem))]
public class DamageSystem : MonoBehaviour {

	public delegate void DamageEvent(GameObject obj, float amount, ObjectData od);//instance will be used to pass the passed gameobject and damage value.
	public static event DamageEvent damageTaken;
	
	private DefenseSystem _Defense;
	private IDamageType dmgTypeInterfaceCache;

	[SerializeField] private int maxDP = 0;
	[SerializeField] private int damagePoints;
	
	public enum DamageType{
		Normal,
		Fire,
		EMP,
		Sonic,
		Mega,
		EMPMega,
		Rebound
	};
	
	// property getters n setter
	public int DamagePoints{
		get{return damagePoints;}
		set{damagePoints = value;}
	}
	
	public int MaxDamage{
		get{return maxDP;}
		set{maxDP = value;}
	}
	
	public DefenseSystem Defense{
		get{return _Defense;}
	}


	// Use this for initialization
	void Start () {
		_Defense = GetComponent<DefenseSystem>();
		dmgTypeInterfaceCache = gameObject.GetComponent<IDamageType>();
	}

	/// <summary>
	/// Applying Object Damage on an opponent GameObject.
	/// </summary>
	/// <param name="damagePoints">Damage points.</param>
	/// <param name="other">attacking gameObject.</param>
	/// <param name="dmgtype">Damage type.</param>
	/// <param name="damageDuration">Damage duration.</param>
	public void CauseDamage(int damagePoints, GameObject other, DamageType dmgtype = DamageType.Normal, float damageDuration = 1f){
		ObjectData objdata = Singleton<GameManager>.Instance.GetObjectDataFor(other);
		if(objdata == null){
			objdata = other.GetComponent<ObjectData>();
		}

		DamageSystem opponent = objdata.GetMonoOfType<DamageSystem>() as DamageSystem;
		opponent.RecieveDamage(damagePoints, objdata, dmgtype, damageDuration);
	}

	/// <summary>
	/// get the damage of the opponent, checking available shield, if exhausted then directly decreasing health points.
	/// </summary>
	/// <param name="hitPoints">Hit points.</param>
	/// <param name="ObjData">Object data.</param>
	/// <param name="damageType">Damage type.</param>
	/// <param name="duration">Duration.</param>
	public void RecieveDamage(int hitPoints, ObjectData ObjData, DamageType damageType = DamageType.Normal, float duration = 1f){
		if(dmgTypeInterfaceCache != null){
			dmgTypeInterfaceCache.TakeDamage(damageType, duration, hitPoints);
		}else{
			_Defense.DecreaseDefense(hitPoints, ObjData);
		}
		
		if(damageTaken != null){
			damageTaken(gameObject, hitPoints, ObjData);
		}
	}
}
