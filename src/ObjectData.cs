/*
 * Gives access to an object's components. It finds a component on the object or its children, runs
 * Initialize or PreDeath on every implementer beneath it, and passes detail dictionaries to its
 * Planet.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectData : MonoBehaviour
{
	public MonoBehaviour GetMonoOfType<T>() where T : MonoBehaviour
	{
		T mono = GetComponent<T>();
		if (mono == null)
		{
			// Falls back to the first match in the hierarchy; returns null when there is none.
			T[] monos = GetComponentsInChildren<T>();
			if (monos.Length > 0)
				mono = monos[0];
		}
		return mono;
	}

	public void Initialize()
	{
		IInitialize[] inits = GetComponentsInChildren<IInitialize>();
		for (int i = 0; i < inits.Length; i++)
		{
			inits[i].Initialize();
		}
	}

	public void Initialize(Dictionary<string, object> details)
	{
		GetComponent<Planet>().Initialize(details);
	}

	public void PreDeath()
	{
		IPreDeath[] preDeaths = GetComponentsInChildren<IPreDeath>();
		for (int i = 0; i < preDeaths.Length; i++)
		{
			preDeaths[i].PreDeath();
		}
	}
}
