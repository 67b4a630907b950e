/*
 * A selectable planet in the system view. Initialize reads its data and a start angle from a
 * details dictionary, places it on a circle of OrbitRadius around the origin, and checks saved
 * progress to raise at most one hint event. Clicks are passed on through planetSelected. The
 * rotate methods set a spin direction that Update applies around the vertical axis. The planet
 * also owns scanner objects, which it returns to the pool on reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class Planet : MonoBehaviour, IPointerClickHandler, IReset {

	public static event System.Action<Planet, PointerEventData> planetSelected;
	public static event System.Action<GameObject> newLevelsAvailable;
	public static event System.Action<GameObject> planetAvailableToCapture;
	public static event System.Action<GameObject> planetComplete;

	public NORLAVIA_Planet planetClass;
	public GameObject[] Stages;
	public GameObject ScannersParent;
	public float OrbitRadius;

	float rotationSpeed = 45f;
	float rotateDirection;
	float spinAngle;
	/// <summary>
	/// Cleared when exitScanMode names this planet, and set back to true by ResetToDefaults.
	/// </summary>
	bool scanModeFirstTime = true;
	List<GameObject> scanners = new List<GameObject>();

	public bool CanScan {
		get { return planetClass.canScan; }
	}

	public bool ScanModeFirstTime {
		get { return scanModeFirstTime; }
	}

	void OnEnable(){
		PlanetUI.exitScanMode += HandleexitScanMode;
	}

	void OnDisable(){
		PlanetUI.exitScanMode -= HandleexitScanMode;
	}

	void HandleexitScanMode(string planetName){
		if(planetName == GetPlanetName()){
			scanModeFirstTime = false;
		}
	}

	public void Initialize(Dictionary<string, object> details){
		planetClass = (NORLAVIA_Planet)details["planetClass"];

		// The angle must arrive as a boxed int in degrees, because unboxing any other type throws.
		// For example, 90 places the planet at (0, 0, OrbitRadius).
		float angle = (int)details["initialPosAngle"] * Mathf.Deg2Rad;
		transform.position = new Vector3(Mathf.Cos(angle) * OrbitRadius, 0, Mathf.Sin(angle) * OrbitRadius);

		ShowTutorialHints();
	}

	void ShowTutorialHints(){
		GameDataManager gameData = Singleton<GameDataManager>.Instance;
		bool isComplete = true;
		bool hasNewLevels = false;

		// A stage counts as done only once it is completed on Normal difficulty. An unfinished
		// stage that is unlocked counts as a new level. An empty stage list leaves the planet
		// counted as complete.
		for(int i = 0; i < planetClass.stages.Count; i++){
			NORLAVIA_PlanetStage stage = planetClass.stages[i];
			if(!gameData.GetStageCompletionStatus(stage.ID, planetClass.ID, DifficultyLevel.name.Normal)){
				isComplete = false;
				if(!gameData.GetLockStatusOfStage(stage)){
					hasNewLevels = true;
				}
			}
		}

		// A locked planet reports only that it can be captured, and only when it has new levels.
		// An unlocked planet reports being complete before it checks for new levels.
		if(!gameData.GetPlanetUnLockStatus(planetClass.ID)){
			if(hasNewLevels && planetAvailableToCapture != null){
				planetAvailableToCapture(gameObject);
			}
		}else if(isComplete){
			if(planetComplete != null){
				planetComplete(gameObject);
			}
		}else if(hasNewLevels){
			if(newLevelsAvailable != null){
				newLevelsAvailable(gameObject);
			}
		}
	}

	public void OnPointerClick(PointerEventData eventData){
		if(planetSelected != null){
			planetSelected(this, eventData);
		}
	}

	void Update(){
		if(rotateDirection != 0){
			// At 45 degrees per second, rotating for 2 seconds turns the planet 90 degrees; left
			// is positive yaw.
			spinAngle += rotateDirection * rotationSpeed * Time.deltaTime;
			// The rotation is set absolutely from spinAngle, replacing any other rotation of the
			// transform.
			transform.rotation = Quaternion.Euler(new Vector3(0, spinAngle, 0));
		}
	}

	public void RotatePlanetLeft(){
		rotateDirection = 1;
	}

	public void RotatePlanetRight(){
		rotateDirection = -1;
	}

	public void StopRotating(){
		rotateDirection = 0;
	}

	public string GetPlanetName(){
		return planetClass.ID;
	}

	public int GetInitialResources(){
		return GetComponentInChildren<GenerateResourcePoints>().GetTotalResources();
	}

	public float GetAmountOfResourcesLeftOnPlanet(){
		float resourcesLeft = 0;
		PlanetResource[] resources = gameObject.GetComponentsInChildren<PlanetResource>();
		for(int i = 0; i < resources.Length; i++){
			resourcesLeft += resources[i].ResourceValue;
		}
		return resourcesLeft;
	}

	public void AddScannerEntry(GameObject scanner){
		scanners.Add(scanner);
	}

	public void ResetToDefaults(){
		for(int i = 0; i < scanners.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(scanners[i]);
		}
		scanners.Clear();
		scanModeFirstTime = true;
		rotateDirection = 0;
	}
}
