/*
 * Turns this object toward the main camera each frame and scales it by its current distance over
 * the distance recorded in Awake.
 */
using UnityEngine;

public class UICanvasLookAtUser : MonoBehaviour {
	private Vector3 startScale;
	private float deltaScale;
	private float startDist;
	private GameObject UICanvas;
	void Awake () {
		UICanvas = this.gameObject;
		startDist = Vector3.Distance(UICanvas.transform.position, Camera.main.transform.position);
		startScale = UICanvas.transform.localScale;
	}


	void Update ()
	{
		UICanvas.transform.LookAt(Camera.main.transform.position);
		
		deltaScale = ((Vector3.Distance(UICanvas.transform.position, Camera.main.transform.position))/startDist);
		
		// Shrinking is skipped below a y scale of 0.4, so the last applied scale is kept.
		if (startScale.y * deltaScale >= 0.4f)
		{
			UICanvas.transform.localScale = new Vector3(startScale.x * deltaScale, startScale.y * deltaScale, startScale.z * deltaScale);
		}
	}
}
