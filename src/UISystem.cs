/*
 * Opens pooled UI pieces (pop-ups, info menus, a loading overlay, floating 3D text) and shows
 * notifications one at a time. Each notification call wraps its pool fetch in a deferred action
 * and enqueues it under a time-based id. Only the head of the queue has its action run. When
 * UIAnimator reports that a tracked notification object has returned, the head is dropped and the
 * next action runs. Init must run first so that event is subscribed; otherwise the queue never
 * moves past its first item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System;
using DG.Tweening;

public class UISystem : Singleton<UISystem> , IInitCallBack {

	public enum PopUpPosition {Above , Below}
	public enum NotificationLocation {Top , Middle}

	GameObject genericLoadingCanvas;
	/// <summary>
	/// The head is the notification on screen (or about to be). Items stay queued until their shown
	/// object returns, so later calls just wait.
	/// </summary>
	Queue<NotificationQueueItem> notificationQ = new Queue<NotificationQueueItem>();
	/// <summary>
	/// Maps a queue id to the pooled object shown for it. An entry is added only when the action
	/// actually runs, and removed when that object comes back.
	/// </summary>
	Dictionary<string , GameObject> notificationObjRefDict = new Dictionary<string, GameObject>();

	public void Init(Action callBack){
		
		// This subscription is what advances the notification queue.
		UIAnimator.uiElementReturnedBack += HandleuiElementReturnedBack;

		InitComplete();
		callBack();
	}

	void InitComplete(){
		SplashScreen.UnRegisterSingleton(gameObject);
	}

	void HandleuiElementReturnedBack (GameObject obj)
	{
		// Returns from non-notification UI elements are ignored. A match removes the head's id,
		// since the head's action is the only one that has run.
		if(notificationQ.Count>0 && notificationObjRefDict.Values.Contains(obj)){
			notificationObjRefDict.Remove(notificationQ.Peek().ID);
			notificationQ.Dequeue();
			ShowNextNotification();
		}
	}

	/// <summary>
	/// Converts the anchor's world position to a screen point with the main camera, then shifts it
	/// by half the pop-up's height. For a 200-high pop-up, Above adds 100 to y and Below subtracts
	/// 100. The out value stays null if the anchor is null or the pool returns nothing.
	/// </summary>
	public void OpenPopUpAtObject(GameObject obj , string popUpName , PopUpPosition pos , out GameObject popUpMenu){
		popUpMenu = null;
		if(obj==null){
			return;
		}

		RectTransform popOnRT = (RectTransform)obj.transform;
		if(popOnRT==null){
			return;
		}

		// Depth is zeroed before projecting, so only x and y of the anchor matter.
		Vector3 gPos = new Vector3(obj.transform.position.x , obj.transform.position.y  ,  0f);
		gPos = Camera.main.WorldToScreenPoint(gPos);

		GameObject go = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.Menu, popUpName);	
		if(go==null){
			return;
		}
		RectTransform goRT = (RectTransform)go.transform;

		float height = 0;
		if(pos==PopUpPosition.Above){
			height = goRT.rect.height/2;
		}else if(pos == PopUpPosition.Below){
			height = -1 * (goRT.rect.height/2);
		}

		gPos = new Vector2(gPos.x , gPos.y + height);
		go.transform.SetParent(GameManager.Instance.gameUICanvas.transform);
		go.transform.position = gPos;
		// Scale is reset to 1 after reparenting, so the pop-up shows at its native size under the
		// canvas.
		go.transform.localScale = new Vector3(1f , 1f , 1f);
		popUpMenu = go;
	}

	public void OpenPopUpInfo(string info){
		GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PopUpInfo");
		g.GetComponent<PopUpHelper>().Initialize(info);
	}

	public void OpenPopUpConfirm(string message , string Title , Action<bool> onConfirmAction){
		GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PopUpConfirm");
		g.GetComponent<PopUpHelper>().Initialize(message , Title , onConfirmAction);
	}

	public void OpenPopUpConfirm(string message , string Title , Action<bool> onConfirmAction , string iconID){
		GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PopUpConfirm");
		g.GetComponent<PopUpHelper>().Initialize(message , Title , onConfirmAction , iconID);
	}

	public void ShowLevelUpNotification(int level){
		
		// The current time as text serves as the key into notificationObjRefDict.
		string id = DateTime.Now.ToString();
		Action showOp =()=>{
			GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "LevelUpNotification");		
			g.GetComponent<LevelUpNotification>().Initialize(level , Singleton<ProgressionManager>.Instance.GetUnlocksDictionary(level));
			notificationObjRefDict.Add(id , g);
		};

		RegisterNotificationToQ(id , showOp);
	}

	public void ShowQuestCompleteNotification(string questName, string rewardID, int rewardAmount){
		
		string id = DateTime.Now.ToString();
		Action showOp = ()=>{
			GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "QuestCompleteNotification");		
			g.GetComponent<UIQuestNotification>().Initialize(questName , rewardID , rewardAmount);
			notificationObjRefDict.Add(id , g);
		};

		RegisterNotificationToQ(id , showOp);
	}

	public void ShowGenericUINotification(float delay, string message , NotificationLocation loc = NotificationLocation.Top){
		// A 0-to-1 LeanTween value tween is used purely as a timer. The notification is enqueued
		// only when it completes, so its place in the queue follows the end of the delay, not the
		// call.
		LeanTween.value(gameObject , 0f , 1f , delay).setOnComplete(()=>{
			ShowGenericUINotification(message , loc);
		});
	}

	public void ShowGenericUINotification(string message , NotificationLocation loc = NotificationLocation.Top){
		
		string id = DateTime.Now.ToString();
		Action showOp = ()=>{
			GameObject g;
			// Top and Middle differ only in which pooled prefab is fetched.
			if(loc==NotificationLocation.Top){
				g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIInfoNotification");		
			}else{
				g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIInfoNotificationMiddle");		
			}
			g.GetComponent<UIInfoNotification>().Initialize(message);
			notificationObjRefDict.Add(id , g);
		};
		
		RegisterNotificationToQ(id , showOp);
	}

	public void ShowGenericUINotification(string message, string iconName , NotificationLocation loc = NotificationLocation.Top){
		
		string id = DateTime.Now.ToString();
		Action showOp = ()=>{
		GameObject g;
			if(loc==NotificationLocation.Top){
				g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIInfoNotification");		
			}else{
				g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIInfoNotificationMiddle");		
			}
			g.GetComponent<UIInfoNotification>().Initialize(message ,  iconName);
			notificationObjRefDict.Add(id , g);
		};
		
		RegisterNotificationToQ(id , showOp);
	}

	public void ShowGenericUINotification(string message , float timeInSeconds , NotificationLocation loc = NotificationLocation.Top){
		
		string id = DateTime.Now.ToString();
		Action showOp = ()=>{
		GameObject g;
			if(loc==NotificationLocation.Top){
				g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIInfoNotification");		
			}else{
				g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIInfoNotificationMiddle");		
			}
			g.GetComponent<UIInfoNotification>().Initialize(message);
			// This variant also asks the notification to close itself after timeInSeconds, instead
			// of waiting to be closed another way.
			g.GetComponent<UINotification>().CloseNotificationAfterSeconds(timeInSeconds);
			notificationObjRefDict.Add(id , g);
		};
		
		RegisterNotificationToQ(id , showOp);
	}

	public void ShowUIInfoMenu(string head , string info){
		GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "UIGenericInfo");		
		g.GetComponent<UIGenericInfo>().Initialize(head , info);
	}

	public void ShowGenericLoading(){
		// Closing first means at most one loading canvas is held; a repeated call returns the
		// previous one to the pool.
		CloseGenericLoading();
		genericLoadingCanvas = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "GenericLoadingCanvas");
	}

	public void CloseGenericLoading(){
		if(genericLoadingCanvas!=null){
			Singleton<GeneralPool>.Instance.returnItemToPool(genericLoadingCanvas);
			genericLoadingCanvas = null;
		}
	}

	void ShowNextNotification(){
		if(notificationQ.Count>0){
			// Runs the head's action without dequeuing it; removal waits for
			// HandleuiElementReturnedBack.
			notificationQ.Peek().action();		
		}
	}

	void RegisterNotificationToQ(string ID , Action action){
		NotificationQueueItem n = new NotificationQueueItem();
		n.ID = ID;
		n.action = action;
		notificationQ.Enqueue(n);

		// A count of 1 means the new item is the head and nothing is showing, so it is displayed
		// at once.
		if(notificationQ.Count==1){//So nothing is in the Q at the moment. Start showing
			ShowNextNotification();
		}
	}

	/// <summary>
	/// default(Color) is transparent black (0,0,0,0), passed through unchanged to FXTextIndication.
	/// </summary>
	public void ShowFXText3D(string message  , Vector3 worldPos , Color c = default(Color) , float lifeTime = 2.5f  , int fontSize = 55){
		GameObject g = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.FX , "FXTextIndication");
		g.transform.position = worldPos;
		g.GetComponent<FXTextIndication>().Initialize(message , lifeTime , fontSize , c);
	}

}
