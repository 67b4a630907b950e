/*
 * Plays a particle burst with an optional sound, then polls each frame until it stops and returns
 * the object to the pool.
 */
using System.Collections;
using UnityEngine;


public class Explosion : MonoBehaviour {


	public AudioClip explosionSound;
	
	private ParticleSystem ps;
	
	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}
	
	public void Explode()
	{
		if(ps != null)
		{
			ps.Play(true);
			StartCoroutine(AutoReturn());
			if(explosionSound != null)
			{
				Singleton<AudioManager>.Instance.PlayAudioClip(explosionSound,0.1f);
			}
		}
	}
	
	/// <summary>
	/// Runs only when a particle system was found in Awake.
	/// </summary>
	IEnumerator AutoReturn()
	{
		while(ps.isPlaying)
		{
			yield return null;
		}
		
		Singleton<GeneralPool>.Instance.returnItemToPool(gameObject);
	}
}
