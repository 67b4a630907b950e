using UnityEngine;

/// <summary>
/// death system of the objects
/// 
/// controls how an in-game object will perform when destroyed entirely.
/// 
/// </summary>
public class DeathSystem : MonoBehaviour {
	
	public GameObject ExplosionPrefab;
	private ItemDropper itemDropper;
	private GameObject explosion;

	/// <summary>
	/// Logs the game stat depending upon the tag.
	/// </summary>
	void LogGameStat(){
		switch(gameObject.tag){
		case "Enemy":
			Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_KILLED_ENEMIES", 1);
			break;
		case "OUnit":
			Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_LOST_WEAPONS", 1);
			break;
		}
	}

	//this is used in case where we have to recylye an object beofre officially killing it in gameplay.
	public void PreDeath(){
		ObjectData objdata = gameObject.GetComponent<ObjectData>();
		if(objdata != null) objdata.PreDeath();
		
		LogGameStat();
	}

	/// <summary>
	/// Kills the object, triggers its explosion if there is a prefab and plays the sound, takes care of object pooling and eventual deactivation
	/// </summary>
	public void Die(){
		if(ExplosionPrefab != null){
			explosion = Singleton<GeneralPool>.Instance.getItemFromPool(ExplosionPrefab.tag, ExplosionPrefab.name);
			explosion.transform.position = gameObject.transform.position;
			explosion.GetComponent<Explosion>().Explode();
			explosion = null;
		}
		PreDeath();
		if(itemDropper != null){
			itemDropper.CheckForDropItem();
		}
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	/// <summary>
	/// Kills the object without triggering its explosion prefab
	/// </summary>
	public void DieSilently(){
		PreDeath();
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}

	public void RegisterItemDropper(ItemDropper script){
		itemDropper = script;
	}
}
