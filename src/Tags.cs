/*
 * Maps tag names to integer positions: a GameTags value cast to int indexes TagValues, as
 * Constants.LoadStaticLevelObjects does for Lane, Spawner, LaneStart and LaneTarget.
 */
using UnityEngine;

public class Tags    
{
	
	//Tags
	public static string[] TagValues =  new string[] {
														
														"DUnit",	//0
														"OUnit",	//1
														"UISlot",	//2
														"Enemy",	//3
														"Menu",	//4
														"Power",	//5
														"Building",	//6
														"PersistenObjects",	//7
														"Ammo",		//8
														"PickUp", //9
														"Lane", //10
														"LaneTarget", //11
														"LaneStart",	//12
														"Spawner", //13
														"UI", //14
														"Sun", //15
														"Planet" ,//16
														"SpaceScene", //17
														"FX", //18
														"UpgradeItem", //19
														"UIPod", //20
														"OutOfRange", //21
														"Explosive", //22
														"WeaponShield", //23
														"EnemyShield", //24
														"LevelElement", //25
														"TutorialUI"  //26
														};
														
														
	
	/// <summary>
	/// Each value's position must equal the index of its string in TagValues; adding or reordering
	/// one without the other makes lookups return the wrong tag or run past the array.
	/// </summary>
	public enum GameTags
	{
		DUnit, //0
		OUnit, //1
		UISlot,	//2
		Enemy, //3
		Menu, //4
		Power, //5
		Building, //6
		PersistentObjects, //7
		Ammo, //8
		PickUp, //9
		Lane, //10
		LaneTarget, //11
		LaneStart, //12
		Spawner, //13
		UI, //14
		Sun, //15
		Planet, //16
		SpaceScene, //17
		FX, //18
		UpgradeItem, //19
		UIPod, //20
		OutOfRange, //21
		Explosive, //22
		WeaponShield, //23
		EnemyShield, //24
		LevelElement, //25
		TutorialUI  //26
		
	}

														
}
