/*
 * Decides whether this object drops items when its DeathSystem calls CheckForDropItem, passing
 * NumberOfDrops and canDropList to ItemDropSystem.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDropper : MonoBehaviour {
	
	public int DropChance = 0;

	public int NumberOfDrops = 1;


	public List<ItemDrop> canDropList;
	
	private int rand;

	private DeathSystem deathSystem;

	void Awake(){
		 deathSystem = GetComponent<DeathSystem>();
		if(deathSystem != null){
			deathSystem.RegisterItemDropper(this);
		}
	}

	public void CheckForDropItem(){
		// A value of 100 always drops. For 1 to 99, Random.Range(0,100) yields an int from 0 to
		// 99, so DropChance 30 drops on 30 of the 100 values. Any other value never drops.
		if(DropChance == 100){
			Singleton<ItemDropSystem>.Instance.DropRandomItemsAtPosition(transform.position, NumberOfDrops, canDropList);
			return;
		}
		if((DropChance > 0) && (DropChance <= 99)){
			rand = Random.Range(0,100);
			if(rand < DropChance ){
				Singleton<ItemDropSystem>.Instance.DropRandomItemsAtPosition(transform.position, NumberOfDrops, canDropList);
			}
		}
	}
	
}
[System.Serializable]
public class ItemDrop{
	public string dropItemID;
	public int maxDropValue;
	public int minDropValue = 1;
}
