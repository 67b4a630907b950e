/*
 * Keeps reusable GameObject instances grouped by tag and then by name, so they can be handed out
 * and taken back instead of being created and destroyed each time. Init pairs the inspector lists
 * into a dictionary, then runs a coroutine that creates minCount instances of each asset that has
 * pool info, one per frame, before running the caller's callback. getItemFromPool takes the last
 * stored instance and activates it, or creates a new one when the list is empty. returnItemToPool
 * resets an instance through its IReset components, reparents it under this object and pushes it
 * back, destroying single-use items and letting UIAnimator items play an exit animation first.
 * Lookups on return use the object's tag and name, so these must match the keys used when loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class GeneralPool : Singleton<GeneralPool>, IInitCallBack
{
	/// <summary>
	/// assetPaths and assetDetails are parallel lists where index i of each describes the same
	/// Resources path; they must be the same length and the paths unique, or LoadAssetDetailsDict
	/// throws.
	/// </summary>
	public List<string> assetPaths = new List<string> ();
	public List<AssetDetails> assetDetails = new List<AssetDetails>();
	public Dictionary<string,AssetDetails> assetDetailsDict = new Dictionary<string,AssetDetails>();

	/// <summary>
	/// Keyed by item name only, so assets that share a Name under different tags share one entry,
	/// and the later one overwrites it.
	/// </summary>
	private Dictionary<string,itemPoolCount> maxPoolItemCount = new Dictionary<string, itemPoolCount>();/// <Item countRequirement of each item in pool>

	private Dictionary<string,Dictionary<string,List<GameObject>>> itemPool = new Dictionary<string,Dictionary<string,List<GameObject>>>();/// <The item pool, keyed by tag and then by item name>
	/// <summary>
	/// Holds every instance the pool has created, whether handed out or stored; DisablePoolItems
	/// walks this list.
	/// </summary>
	public List<GameObject> poolItemReferences = new List<GameObject>();/// <list containing references of all the item gameobject>

	private Transform itemPoolTransform;	///<Transform reference so as to not call the .transform from the item script and reduce GC Spikes>
	private GameObject tempObject;			///<Temp Object needed to return something on getItemFromPool();
	private List<GameObject> returnObjectList = new List<GameObject>();
											///<temp list that holds the reference to the stored item list for locally getting stuff>
	private Dictionary<string, string> prefabPathDict = new Dictionary<string, string>();

	private Dictionary<GameObject,PoolItem> poolItemCompCache = new Dictionary<GameObject, PoolItem>();//caching the component in a dict for each gameobject instance

	/// <summary>
	/// Items with isActiveAfterReturn stay active when returned and are parked at this local
	/// position instead.
	/// </summary>
	Vector3 outOfScreenPos = new Vector3(10000.0f,10000.0f,-10000.0f);

	private System.Action initCallBack;

	public void Init(System.Action callBack){
		// Cached before loading starts because InitNewPoolItem parents every new instance under
		// it.
		itemPoolTransform = this.transform;
		LoadAssetDetailsDict ();
		initCallBack = callBack;
		// The callback is stored first and run by InitComplete only after every instance exists,
		// which is several frames later.
		StartCoroutine (LoadPool (InitComplete));
	}

	private void InitComplete(){
		initCallBack ();
		SplashScreen.UnRegisterSingleton (gameObject);
	}

	private void LoadAssetDetailsDict(){
		assetDetailsDict.Clear ();
		for (int i = 0;i < assetPaths.Count;i++) {
			assetDetailsDict.Add (assetPaths[i],assetDetails[i]);	
		}
	}

	IEnumerator FillItemPool(System.Action OnLoad)//coroutine that fills the item pool
	{
		for(int i = 0;i < assetPaths.Count;i++)
		{
			AssetDetails ad = assetDetailsDict[assetPaths[i]];
			
			// Assets with no pool info get no list, so getItemFromPool later logs that the name
			// does not exist.
			if(ad.pi != null)
			{
				if(!itemPool.ContainsKey(ad.Tag)){//check if it does not contain tag
					itemPool.Add (ad.Tag,new Dictionary<string, List<GameObject>>());
				}
				itemPoolCount pc = new itemPoolCount();
				pc.minCount = ad.pi.minCount;
				pc.maxCount = ad.pi.maxCount;
				if(maxPoolItemCount.ContainsKey(ad.Name)){
					maxPoolItemCount[ad.Name] = pc;
				}else{
					maxPoolItemCount.Add (ad.Name, pc);
				}

				// The first path seen for a name is the one used later for on-demand instances.
				if (!prefabPathDict.ContainsKey (ad.Name)) {
					prefabPathDict.Add (ad.Name, assetPaths [i]);
				}

				List<GameObject> objectList = new List<GameObject>();

				for (int mInit = 0; mInit < ad.pi.minCount; mInit++)
				{
					GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(assetPaths[i]));
					InitNewPoolItem(go);
					objectList.Add(go);
					// Creating one instance per frame spreads the cost; for example, three assets
					// with minCount 5 take 15 frames.
					yield return null;
				}
				if(!itemPool[ad.Tag].ContainsKey(ad.Name))
				{
					itemPool[ad.Tag].Add(ad.Name,objectList);
				}
				else
				{
					// A repeated name replaces the earlier list; its instances stay in
					// poolItemReferences but leave the stored list.
					itemPool[ad.Tag][ad.Name].Clear ();
					itemPool[ad.Tag][ad.Name] = null;
					itemPool[ad.Tag][ad.Name] = objectList;
				}
			}
		}
		OnLoad ();
	}

	public GameObject getItemFromPool(Tags.GameTags tag,string objName)
	{
		string tagName = Tags.TagValues [(int)tag];
		return getItemFromPool (tagName, objName);
	}

	///Takes the tag name and the name of the object
	public GameObject getItemFromPool(string tagName, string itemName)
	{
		try{
			if(itemPool.ContainsKey(tagName) == false)
			{
				Debug.Log("Tag Name does not exist");
				return null;
			}
			if(itemPool[tagName].ContainsKey(itemName) == false)
			{
				Debug.Log("Item Name does not exist");
				return null;
			}


			returnObjectList = null;
			returnObjectList = itemPool[tagName][itemName];
			tempObject = null;

			if(returnObjectList.Count > 0)
			{
				// Taking from the end makes the list work as a stack and keeps RemoveAt cheap.
				tempObject =  returnObjectList[returnObjectList.Count - 1];
				tempObject.SetActive (true);
				itemPool[tagName][itemName].RemoveAt(returnObjectList.Count - 1);	
				return tempObject;
			}
			else
			{
				// Only the configured limits are compared, not how many instances exist, so for a
				// given name an empty list either always creates a new instance or always falls
				// through and returns null.
				if(maxPoolItemCount[itemName].minCount < maxPoolItemCount[itemName].maxCount)
				{
					// The new instance goes straight to the caller and joins the stored list only
					// when it is returned.
					GameObject tempItem = GameObject.Instantiate(Resources.Load<GameObject>(prefabPathDict[itemName]));
					if(tempItem != null){
						InitNewPoolItem(tempItem);
						tempItem.SetActive (true);
					}
					return tempItem;
				}
			}
		}catch(System.Exception e){
			// Errors such as a name missing from maxPoolItemCount are logged, and the method
			// returns tempObject, which may be null.
			Debug.LogError (e.Message+": "+e.Source);
		}
		return tempObject;
	}

	/// <Returns a single item to the item pool>
	public void returnItemToPool(GameObject itemInstance){
		try{
			if(itemInstance != null)
			{
				PoolItem psi;
				if(poolItemCompCache.ContainsKey(itemInstance)){
					psi = poolItemCompCache[itemInstance];
				}else{
					psi = itemInstance.GetComponent<PoolItem>();
					poolItemCompCache.Add (itemInstance,psi);
				}
				if(psi.isSingleUse)//destroy object if it is singleUse
				{
					ResetPoolItemToDefaults(itemInstance);
					poolItemReferences.Remove(itemInstance);
					GameObject.Destroy(itemInstance);
					return;
				}	


				// UI items with a UIAnimator are reset and stored only in the exit animation's
				// callback, after a 0.35 duration.
				if(itemInstance.CompareTag(Tags.TagValues[(int)Tags.GameTags.UI]))
				{
					UIAnimator uianim = itemInstance.GetComponent<UIAnimator>();
					if(uianim != null)
					{
						uianim.ExecuteExitAnim(()=>
						                       {
							ResetPoolItemToDefaults(itemInstance);
							ReturnPoolItem(itemInstance);
							uianim.UIElementReturnedBack();
						},0.35f); 
						return;
					}
				}
				ResetPoolItemToDefaults(itemInstance);
				ReturnPoolItem(itemInstance);
			}
		}catch(System.Exception e){
			Debug.LogError (e.Message);
		}
	}

	private void ResetPoolItemToDefaults(GameObject obj){

		// An object already in its list is not reset again, so a second return does nothing here;
		// obj.tag and obj.name must exist as keys or this throws.
		if(itemPool[obj.tag].ContainsKey(obj.name) && itemPool[obj.tag][obj.name].Contains(obj))
			return;

		//get IReset
		IReset[] resetInterface = obj.GetComponentsInChildren<IReset> (false);
		if(resetInterface != null)
		{
			for(int i = 0; i < resetInterface.Length;i++)
			{
				//Send OnReset Message
				resetInterface[i].ResetToDefaults();
			}
		}
	}

	private void ReturnPoolItem(GameObject obj)
	{
		// Guards against storing the same instance twice.
		if(itemPool[obj.tag][obj.name].Contains(obj))
			return;

		PoolItem pi;
		if(poolItemCompCache.ContainsKey(obj)){
			pi = poolItemCompCache[obj];
		}else{
			pi = obj.GetComponent<PoolItem>();
			poolItemCompCache.Add (obj,pi);
		}
		obj.transform.SetParent (itemPoolTransform);
		if(pi.isActiveAfterReturn){
			obj.transform.localPosition = outOfScreenPos;
		}else{
			obj.SetActive (false);
			obj.transform.localPosition = Vector3.zero;
		}
		itemPool[obj.tag][obj.name].Add(obj);
	}

	private void InitNewPoolItem(GameObject obj){
		// Unity adds "(Clone)" to instance names; removing it makes obj.name match the key used
		// when returning.
		obj.name = obj.name.Replace ("(Clone)", string.Empty);
		obj.transform.SetParent (itemPoolTransform);
		obj.transform.localPosition = Vector3.zero;
		obj.SetActive (false);
		poolItemReferences.Add (obj);
		if(!poolItemCompCache.ContainsKey(obj)){
			poolItemCompCache.Add (obj, obj.GetComponent<PoolItem>());
		}
	}

	/// <Returns all GameObjects to the pool>
	public void DisablePoolItems(){
		// Walking backwards keeps indices valid when entries are removed, including single-use
		// items removed by returnItemToPool.
		for (int i = poolItemReferences.Count - 1; i >= 0; i--)
		{
			if(poolItemReferences[i] == null){
				Debug.Log ("Reference null!!");
				
				poolItemReferences.RemoveAt(i);
				continue;
			}
			// Inactive instances are treated as already stored; items parked while still active
			// reach the Contains guards instead.
			if(poolItemReferences[i].activeInHierarchy == false)
				continue;
		
			returnItemToPool(poolItemReferences[i]);
		}

	}
	public IEnumerator LoadPool(System.Action OnLoad)
	{
		bool loadComplete = false;
		
		// FillItemPool signals through this flag, and the loop below checks it once per frame.
		StartCoroutine (FillItemPool (()=>{
			loadComplete = true;
		}));
		
		while(loadComplete == false)
		{
			yield return null;
		}
		OnLoad();
	}
}
