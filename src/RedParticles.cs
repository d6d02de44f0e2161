/*
 * Each frame, places this object 60 units along +z from the current cube's visual.
 */
using UnityEngine;

public class RedParticles : MonoBehaviour
{
    Vector3 pos;
    Transform cubeTrans { get { return CubeVisualsController.Instance.cubeMap[CubeController.Instance.CurrentCube].transform; } }
    
	void Update()
    {
        pos = cubeTrans.position;
        pos.z += 60;
        transform.position = pos;
    }
}
