using UnityEngine;
using System;

/// <summary>
/// Handles defense system - keep track of objects' 
/// current state in terms of health and if defensive shield is needed to be increased.
/// </summary>
[RequireComponent(typeof(DeathSystem))]
public class DefenseSystem : MonoBehaviour {

	public static event Action<GameObject> objectNearingDeath;

	[SerializeField] private int healthPoints = 0;
	[SerializeField] private int shieldPoints = 0;
	public GameObject NearDeathParticleEffectPrefab;//particle effect for near death.
	public Transform ParticleEffectPosition;//the position of the effect.

	private int maxHP = 0;
	private int maxSP = 100;
	private bool isShield  = false;
	private ParticleSystem nearDeathEffect;
	private GameObject ndpeobj;

	void Awake(){
		maxHP = healthPoints;
		maxSP = shieldPoints;
	}

	// Property getters and setters
	public int MaxHealth{
		get{return maxHP;}
		set{maxHP = value;}
	}
	
	public int MaxShield{
		get{return maxSP;}
	}

	public bool ShieldStatus{
		get{return isShield;}
	}
	
	public int Health{
		get{return healthPoints;}
	}

	public int Shield{
		get{return shieldPoints;}
	}

	
	#region nearDeath daling

	/// <summary>
	/// Displays a near death effect on the gameobject, which health value decreses to 30%f of tis max health value
	/// Raises objectNearingDeath when the effect starts playing.
	/// </summary>
	private void ShowNearDeathEffect(){
		if(nearDeathEffect == null && NearDeathParticleEffectPrefab != null){
			ndpeobj = Singleton<GeneralPool>.Instance.getItemFromPool(NearDeathParticleEffectPrefab.tag, NearDeathParticleEffectPrefab.name);
			ndpeobj.transform.SetParent(gameObject.transform);
			ndpeobj.transform.position = ParticleEffectPosition.position;
			ndpeobj.transform.rotation = gameObject.transform.rotation;
			nearDeathEffect = ndpeobj.GetComponent<ParticleSystem>();
		}
		
		if(nearDeathEffect != null && !nearDeathEffect.isPlaying){
			nearDeathEffect.Play();
			if(objectNearingDeath != null){
				objectNearingDeath(gameObject);
			}
		}
	}

	/// <summary>
	/// Stops the showing the near death effect, on the gameobeject, which health is greater than 30% of max health.
	/// </summary>
	private void StopShowingNearDeathEffect(){
		if(nearDeathEffect != null){
			nearDeathEffect.Stop();
			Singleton<GeneralPool>.Instance.returnItemToPool(nearDeathEffect.gameObject);
			nearDeathEffect = null;
		}
	}

	/// <summary>
	/// Decreases if there is some defensive shield, getting the damage of the attacker.
	/// Also send a near death notification if this is the last stand of the player.
	/// Kills it if the health < 0
	/// </summary>
	/// <param name="hitPoints">Hit points.</param>
	/// <param name="ObjData">Opponent Object Data.</param>
	public void DecreaseDefense(int hitPoints, ObjectData ObjData){
		if(isShield){
			shieldPoints -= hitPoints;
			if(shieldPoints <= 0){
				shieldPoints = 0;
				DisableShields();
			}
		}else{
			healthPoints -= hitPoints;
			if(healthPoints <= 0.3*maxHP){
				ShowNearDeathEffect();
			}
			
			if(healthPoints <= 0){
				healthPoints = 0;
				DeathSystem deathsys = ObjData.GetMonoOfType<DeathSystem>() as DeathSystem;
				deathsys.Die();
			}
		}
	}
	
	#endregion
	
	
	#region increase and reset
	public void IncreaseDefense(int points){
		healthPoints += points;
		if(healthPoints > 0.3*maxHP){
			StopShowingNearDeathEffect();
		}
		
		if(healthPoints > maxHP){
			healthPoints = maxHP;
		}
	}

	public void ResetHealth(){
		StopShowingNearDeathEffect();
		healthPoints = maxHP;
	}

	public void EnableShields(){
		isShield = true;
		ResetShields();
	}
	public void DisableShields(){
		isShield = false;
		ResetShields();
	}
	public void ResetShields(){
		shieldPoints = maxSP;
	}
	
	#endregion
}
