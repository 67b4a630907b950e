/*
 * Initialize drops the object to world height -1.7 and keeps its x and z.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlanetSplash : MonoBehaviour {

	public GameObject planetSplash;

	public void Initialize()
	{
		Vector3 pos =transform.position;
		pos.y = -1.7f;
		transform.position = pos;
	}
}
