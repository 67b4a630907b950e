/*
 * Stores an item's name, description and droppable flag, with drop-chance state serialized but
 * hidden from the Inspector and exposed through pass-through properties.
 */
using UnityEngine;

[System.Serializable]
public class Item : MonoBehaviour {
	
	public string Name;

	public string Description;

	public bool isDroppable;

	[SerializeField]
	[HideInInspector]
	private int dropChance = 0;

	[HideInInspector]
	[SerializeField]
	private bool itemDropChanceSet = false;

	public int DropChance{
		get{ return dropChance;}

		set{ dropChance = value;}
	}

	public bool ItemDropChanceSet{
		get{ return itemDropChanceSet;}

		set{ itemDropChanceSet = value;}
	}

	[HideInInspector]
	[SerializeField]
	private bool update = false;

	public bool UpdateDropChance{
		get{ return update;}

		set{ update = value;}
	}

	[SerializeField]
	[HideInInspector]
	private bool isReset;

	public bool IsReset{
		get{ return isReset;}

		set{ isReset = value;}
	}

	/// <summary>
	/// Zeroes the chance and clears both drop flags, then sets IsReset true; nothing here clears
	/// IsReset again.
	/// </summary>
	public void ResetDropSettings(){
		dropChance = 0;
		itemDropChanceSet = false;
		UpdateDropChance = false;
		isReset = true;
	}

}
