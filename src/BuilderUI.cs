/*
 * Unity component whose Start and Update hooks are empty, so it adds no behaviour.
 */
using UnityEngine;

public class BuilderUI : MonoBehaviour {

    void Start () {
		
	}
	
	void Update () {
		
	}
}
