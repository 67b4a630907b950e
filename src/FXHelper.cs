/*
 * Makes a particle effect copy a target's position and rotation each frame until an ammo-reset
 * event names that target, then stops emission, waits one particle lifetime and returns itself to
 * the pool.
 */
using System.Collections;
using UnityEngine;


public class FXHelper : MonoBehaviour {

	private ParticleSystem ps;


	private GameObject tarObj;

	private bool canFollow = false;

	private ParticleSystemSimulationSpace origSpace;
	
	void Awake()
	{
		ps = this.GetComponent<ParticleSystem>();
		origSpace = ps.simulationSpace;
	}

    void OnEnable()
    {
        SingleShootAmmo.ammoReset += HandleammoReset;
    }
    

    void OnDisable()
    {
        SingleShootAmmo.ammoReset -= HandleammoReset;
    }
	
	/// <summary>
	/// Clearing canFollow ends the Follow loop on its next frame, which then starts EndLife; the
	/// original simulation space is restored for the next use.
	/// </summary>
	void HandleammoReset(GameObject obj)
	{
		if(tarObj == obj)
		{
			canFollow = false;
			ps.simulationSpace = origSpace;
		}

	}

	public void FollowObject(GameObject obj)
	{
		tarObj = obj;
		canFollow = true;
		if(ps!=null)
		{
			ps.Play();
		}
		StartCoroutine(Follow(obj));
	}
	
	/// <summary>
	/// The space is set before FollowObject plays the particles, so they start in it.
	/// </summary>
	public void FollowObject(GameObject obj, ParticleSystemSimulationSpace psSpace)
	{
		if(ps!=null)
		{
			ps.simulationSpace = psSpace;
		}
		FollowObject(obj);
	}
	
	IEnumerator Follow(GameObject obj)
	{
		while(canFollow)
		{
			this.transform.position = obj.transform.position;
			this.transform.rotation = obj.transform.rotation;
			yield return null;
		}

		StartCoroutine(EndLife());
	}

    IEnumerator EndLife()
    {
        if (ps != null)
        {
            ps.Stop();
            yield return new WaitForSeconds(ps.startLifetime);
        }

        canFollow = false;
        Singleton<GeneralPool>.Instance.returnItemToPool(this.gameObject);

    }
}
