/*
 * Fills a pool with copies of one prefab and scatters them in the world. LoadParticles waits ten
 * seconds, then preloads 50 copies per frame for 200 frames, 10000 in all. StartParticles spawns
 * 1000 copies at random integer positions.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic; 

public class EndParticleController : MonoBehaviour 
{ 
	[SerializeField] 
	private GameObject system; 
	// Use this for initialization 
	private void Start () 
	{ 
	} 
	
	private IEnumerator LoadParticles() 
	{ 
		yield return new WaitForSeconds(10f); 

		for(int i = 0; i < 10000; i += 50) 
		{ 
			ObjectPool.Preload(system, 50, transform); 
			yield return new WaitForEndOfFrame(); 
		} 
	}

	private void StartParticles() 
	{ 
		List<Vector3> positions = new List<Vector3>(); 
		for(int i = 0; i < 1000; i ++) 
		{ 
			positions.Add(new Vector3(Random.Range(-200, 600), Random.Range(100, 500), Random.Range(300, 1100))); 
		} 

		foreach(Vector3 p in positions) 
		{ 
			ObjectPool.Spawn(system, p, Quaternion.identity); 
		} 
	} 
}
