/*
 * Orbits the camera around the world origin and tracks which planet is entered. Selecting a planet
 * while none is entered records it, sets the current planet, opens a pooled planet UI and raises
 * camMoving then planetSelected. Exiting the planet clears it and raises camBack. Swipes move the
 * camera around the circle, keeping it aimed at the origin.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CamMoveTouch : MonoBehaviour {

	public static event System.Action camMoving;
	public static event System.Action camBack;
	public static event System.Action planetSelected;

	public float SwipeSpeed = 0.2f;

	Planet enteredPlanet;
	float orbitDistance;
	float orbitAngle;

	void Awake(){
		// Only the horizontal distance from the origin is kept, as the fixed orbit radius; the
		// camera's height is left as placed.
		orbitDistance = Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), Vector3.zero);
	}

	void OnEnable(){
		Planet.planetSelected += HandleplanetSelected;
		PlanetUI.exitPlanet += HandleexitPlanet;
		UITouchControl.uiSwipe += HandleuiSwipe;
	}

	void OnDisable(){
		Planet.planetSelected -= HandleplanetSelected;
		PlanetUI.exitPlanet -= HandleexitPlanet;
		UITouchControl.uiSwipe -= HandleuiSwipe;
	}

	void HandleplanetSelected(Planet planet, PointerEventData touch){
		// Further selections are ignored until exitPlanet clears the entered planet.
		if(enteredPlanet != null){
			return;
		}
		enteredPlanet = planet;
		if(camMoving != null){
			camMoving();
		}

		CurrentGame.currentPlanet = (MyUniverse.Planets)System.Array.IndexOf<string>(MyUniverse.PlanetTagValues, planet.GetPlanetName());
		GameObject planetUI = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "PlanetUI");
		planetUI.GetComponent<PlanetUI>().PlanetEntered(planet);

		if(planetSelected != null){
			planetSelected();
		}
	}

	void HandleexitPlanet(){
		enteredPlanet = null;
		if(camBack != null){
			camBack();
		}
	}

	void HandleuiSwipe(Vector2 swipeValue, Vector2 startPos, Vector2 delta){
		// Only horizontal swipe motion turns the camera: a delta.x of 10 with SwipeSpeed 0.2 adds
		// 2 degrees.
		orbitAngle += delta.x * SwipeSpeed * Mathf.Deg2Rad;
		// An angle of 0 puts the camera on the negative z axis at the orbit radius.
		transform.position = new Vector3(Mathf.Sin(orbitAngle) * orbitDistance, transform.position.y, -Mathf.Cos(orbitAngle) * orbitDistance);
		transform.LookAt(Vector3.zero);
	}
}
