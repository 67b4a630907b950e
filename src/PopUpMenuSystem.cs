using UnityEngine;
using static Tags;
using System;

public class PopUpMenuSystem:Singleton<PopUpMenuSystem>,IInitCallBack {
	
	
	private GameObject popUp;
	private GeneralPool generalPool;
	private GameObject requestingObject;
	
	/// <summary>
	/// The max pop ups at once.
	/// </summary>
	public int maxPopUpsAtOnce = 3;
	
	
	
	protected PopUpMenuSystem()
	{}
	
	private void Handledeselect( GameObject lastTouchedObject , GameObject touchedObject)
	{
		if(touchedObject != requestingObject)
			closePopUp();
	}
	
	
	
	public void Init(Action callBack)
	{
		generalPool = GeneralPool.Instance;
		
		InitComplete();
		callBack();
	}

	private void InitComplete()
	{
		SplashScreen.UnRegisterSingleton(this.gameObject);
	}
	
	
	/// <summary>
	/// Sets the PopUp Menu to the object setting the menu in
	/// boundary of the camera
	/// </summary>
	/// <param name="atObject">the object on which the popupmenu appear</param>
	/// <param name="menuName">the prefab name from resource folder</param>
	public void openPopUp(GameObject atObject,string menuName)
	{
		closePopUp();
		
		requestingObject = atObject;
		
		Vector2 bounds = atObject.GetComponent<Collider2D>().bounds.center;
		popUp = generalPool.getItemFromPool(GameTags.Menu,menuName);
		if(popUp!= null)
		{
			Vector3 popUpPosition = new Vector3(atObject.transform.position.x,bounds.y + 0.5f,   atObject.transform.position.z);
			popUp.transform.position = popUpPosition;	
		}
		else
			Debug.Log("### Failed to fetch menu from pool ###");
	}	
	
	public void openPopUp(string menuName)
	{
		GameObject popUp = generalPool.getItemFromPool(GameTags.Menu,menuName);
		
		if(popUp!= null)
		{
		}
	}
	
	public void closePopUp()
	{
		
		if(popUp != null)
		{
			generalPool.returnItemToPool(popUp);
			popUp = null;
			requestingObject = null;
		}
	}
}
