/*
 * Singleton that turns distances into delays for cube drops and tile changes.
 */
using UnityEngine;

public class Timing : MonoBehaviour {


	public static Timing Instance { get; protected set; }

	// Use this for initialization
	void OnEnable () {

		if (Instance != null) {
			Debug.LogError ("-- Timing -- You cannot have two of these");
			return;
		}

		Instance = this;
	}

	/// <summary>
	/// Divides the vertical gap between the cube's visual and the tile by 10, so a gap of 3 units
	/// gives 0.3 seconds.
	/// </summary>
	public float GetDelayForCubeDrop (Cube cube, GameObject tile) {
		return (CubeVisualsController.Instance.cubeMap[cube].transform.position.y - tile.transform.position.y) / 10.0f;
	}

	public float GetDelayForTileChange (Tile tile) {

		// A destroyed Blue current cube gets no delay.
		if (CubeController.Instance.CurrentCube.CubeType == CubeType.Blue && CubeController.Instance.CurrentCube.Destroyed)
			return 0;

		// Takes the smallest horizontal distance from the tile to any cube, clamped to 0–20, and
		// divides it by 35; a nearest cube 7 units away gives 0.2 seconds.
		float delay = Mathf.Clamp (Vector3.Distance (new Vector3 (tile.X, 0, tile.Z), new Vector3 (CubeController.Instance.CurrentCube.X, 0, CubeController.Instance.CurrentCube.Z)), 0.0f, 20.0f);
		foreach (Cube cube in CubeController.Instance.Cubes) {
			if (delay > Mathf.Clamp (Vector3.Distance (new Vector3 (tile.X, 0, tile.Z), new Vector3 (cube.X, 0, cube.Z)), 0.0f, 20.0f)) {
				delay = Mathf.Clamp (Vector3.Distance (new Vector3 (tile.X, 0, tile.Z), new Vector3 (cube.X, 0, cube.Z)), 0.0f, 20.0f);
			}
		}
		return delay / 35.0f;
	}

}
