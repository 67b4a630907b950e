/*
 * Picks random pickups for enemies or other sources to drop at a position, weighted by each item's
 * DropChance. Init loads every drop prefab from a Resources folder and fills a 100-slot table in
 * which each item takes as many slots as its DropChance, so a random index from 0 to 99 picks it
 * with that percentage. Instances come from GeneralPool under the PickUp tag and are started
 * through their PickUp component. An optional list of allowed drops limits the choice and gives
 * the range for the amount.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ItemDropSystem : Singleton<ItemDropSystem> , IInitCallBack{

	public static string ITEMS_PATH = "Prefabs/_DropItems/";
	private List<Item> itemsList = new List<Item>();

	/// <summary>
	/// Empty slots mean no drop. For example, DropChance values of 30 and 20 fill slots 0–29 and
	/// 30–49, leaving half the rolls empty.
	/// </summary>
	public GameObject[] dropChanceArray = new GameObject[100];

	public void Init(System.Action callBack){
		LoadItemsAtPath ();
		BuildDropChanceArray ();
		InitComplete ();
		callBack ();
	}

	private void InitComplete(){
		SplashScreen.UnRegisterSingleton (gameObject);
	}

	/// <summary>
	/// Loads the items at path.
	/// </summary>
	private void LoadItemsAtPath(){
		Object[] obj = Resources.LoadAll(ITEMS_PATH);
		for(int i = 0;i < obj.Length;i++){
			// Every asset in the folder is cast to GameObject and must carry an Item component.
			GameObject instance = (GameObject)obj[i];
			Item tempItem = instance.GetComponent<Item>();
			itemsList.Add (tempItem);
		}
	}


	private void BuildDropChanceArray(){
		int dropChance;
		int arrayInd = 0;
		for(int i = 0;i < itemsList.Count;i++){
			dropChance = itemsList[i].DropChance;
			for(int j = 0; j< dropChance;j++){
				// Once 100 slots are filled, later items get no share.
				if(arrayInd > 99)
					break;
				dropChanceArray[arrayInd] = itemsList[i].gameObject;
				arrayInd++;
			}
		}
		if(arrayInd <99){
			for (; arrayInd < 100; arrayInd++) {
				dropChanceArray[arrayInd] = null;
			}
		}
	}

	private float dropRadius = 0.5f;
	private int retryCount = 0;
	public void DropRandomItemsAtPosition(Vector3 pos, int numberOfDrops = 1,List<ItemDrop> canDropList = null){

		// Stops drops in tutorial stages of a Normal game.
		if(CurrentGame.currentGameType == GameManager.GameType.Normal)
			if(CurrentGame.currentStage.isTutorial == true)return;

		retryCount = 0;
		if(canDropList == null || canDropList.Count == 0){
			if(numberOfDrops > 1){
				// Multiple drops are spread over a circle of dropRadius around pos; the
				// two-argument Vector3 sets z to 0.
				List<VELTEREL_Point> points = VELTEREL_Utilities.GetPointsOnACircle(numberOfDrops,dropRadius);
				for(int i = 0; i < numberOfDrops;i++){
					Vector3 cpos = new Vector3(pos.x + points[i].x, pos.y + points[i].y);
					DropRandomItemAtPosition(cpos,1);
				}
			}else if(numberOfDrops == 1){
				DropRandomItemAtPosition(pos,1);
			}
		}else{
			if(numberOfDrops > 1){
				List<VELTEREL_Point> points = VELTEREL_Utilities.GetPointsOnACircle(numberOfDrops,dropRadius);
				
				for(int i = 0; i < numberOfDrops;i++){
					
					Vector3 cpos = new Vector3(pos.x + points[i].x, pos.y + points[i].y);
					retryCount = 0;
					GameObject dropObj = GetDropItemFor(canDropList);
					if(dropObj != null){
						// Matched by name, which works because pooled instances have "(Clone)"
						// removed.
						ItemDrop d = canDropList.Find(p => p.dropItemID.Equals(dropObj.name));
						
						// Unity's integer Random.Range excludes its upper bound, so +1 makes
						// maxDropValue reachable; min 2 and max 4 yield 2, 3 or 4.
						int dropValue = Random.Range(d.minDropValue,(d.maxDropValue+1));
						DropItemAtPosition(dropObj,dropValue,cpos);		
					}
				}
				
			} else if(numberOfDrops == 1){
				GameObject dropObj = GetDropItemFor(canDropList);
				if(dropObj != null){
					ItemDrop d = canDropList.Find(p => p.dropItemID.Equals(dropObj.name));
					
					int dropValue = Random.Range(d.minDropValue,(d.maxDropValue+1));
					DropItemAtPosition(dropObj,dropValue,pos);	
				}
			}
		}
	}

	private GameObject GetDropItemFor(List<ItemDrop> canDropList){
		//select number from 0 to 100
		int i = UnityEngine.Random.Range (0, 100);
		// Landing on an empty slot returns null at once, with no retry.
		if(dropChanceArray [i] == null)
			return null;
		string picked = dropChanceArray [i].name;
		//check we done this too many times 
		if(retryCount > itemsList.Count){
			return null;
		}
		//check if can drop item is contained in drop chance array
		ItemDrop d = canDropList.FirstOrDefault(p => p.dropItemID.Equals(picked));
		if(d != null){	return GeneralPool.Instance.getItemFromPool(Tags.GameTags.PickUp,picked);	}else{
		
			//do itAgain
			retryCount++;
			// A roll for an item not in the allowed list is rerolled recursively.
			return GetDropItemFor(canDropList);
		}
	}

	private void DropItemAtPosition(PickUp puscript, int amt, Vector3 pos){
		puscript.Initialize(amt,10,pos,true,true);
	}

	private void DropItemAtPosition(GameObject dropItem, int amt, Vector3 pos){
		if(dropItem != null){
			PickUp pickupScript = dropItem.GetComponent<PickUp>();
			DropItemAtPosition(pickupScript,amt,pos);
		}
	}

	private void DropRandomItemAtPosition(Vector3 pos, int amt = 1){
		GameObject dropSlot = dropChanceArray[UnityEngine.Random.Range(0,100)];
		if(dropSlot == null)
			return;
		GameObject dropItem = GeneralPool.Instance.getItemFromPool(Tags.GameTags.PickUp,dropSlot.name);
		if(dropItem != null){
			PickUp pickupScript = dropItem.GetComponent<PickUp>();
			if(pickupScript.typeOfPickup == ResourceManager.ResourceType.Crystal || pickupScript.typeOfPickup == ResourceManager.ResourceType.Coin || pickupScript.typeOfPickup == ResourceManager.ResourceType.BloodDrop){
				// Crystal, Coin and BloodDrop pickups ignore amt and get an amount from 25 to 54,
				// because Next excludes its upper bound.
				System.Random r = new System.Random(UnityEngine.Random.Range(1,1000));
				amt = r.Next(25,55);
			}
			pickupScript.Initialize(amt,10,pos,true,true);
		}
	}

}
