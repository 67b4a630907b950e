/*
 * Fills the survival-mode planet list with one pooled SM_Planet entry per planet known to
 * PlanetSystemDetails, in that list's order.
 */
using UnityEngine;
using System.Collections.Generic;

public class SM_PlanetsLoader : MonoBehaviour {

	public GameObject PlanetsContainer;

	List<GameObject> planetItems = new List<GameObject>();

	public void LoadPlanets(){
		// Earlier entries go back to the pool first, so calling this again rebuilds the list
		// rather than adding duplicates.
		UnloadPlanets();

		List<NORLAVIA_Planet> planets = Singleton<PlanetSystemDetails>.Instance.Planets;
		for(int i = 0; i < planets.Count; i++){
			GameObject planetItem = Singleton<GeneralPool>.Instance.getItemFromPool(Tags.GameTags.UI, "SM_Planet");
			planetItem.transform.SetParent(PlanetsContainer.transform);
			planetItem.transform.localScale = Vector3.one;
			// Turns the planet's ID into a Planets value through its index in PlanetTagValues.
			planetItem.GetComponent<SM_Planet>().Initialize((MyUniverse.Planets)System.Array.IndexOf<string>(MyUniverse.PlanetTagValues, planets[i].ID));
			planetItems.Add(planetItem);
		}
	}

	void UnloadPlanets(){
		for(int i = 0; i < planetItems.Count; i++){
			Singleton<GeneralPool>.Instance.returnItemToPool(planetItems[i]);
		}
		planetItems.Clear();
	}
}
