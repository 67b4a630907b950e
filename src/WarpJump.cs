/*
 * Caches this object's particle system in Awake and plays it when EnterWarp runs.
 */
using UnityEngine;

public class WarpJump : MonoBehaviour
{
	ParticleSystem warpEffect;

	void Awake()
	{
		warpEffect = GetComponent<ParticleSystem>();
	}

	public void EnterWarp(GameObject enemy)
	{
		warpEffect.Play();
	}
}
