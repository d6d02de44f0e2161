/*
 * Shows the cursor whenever the mouse moves and hides it after five seconds without mouse motion.
 */
using UnityEngine;

public class CursorVisibility : MonoBehaviour {

	private float t = 0.0f;

	// Update is called once per frame
	void Update () {

		if (Input.GetAxis ("Mouse X") != 0 || Input.GetAxis ("Mouse Y") != 0) {
			Cursor.visible = true;
			t = 5.0f;
		} else {
			t -= Time.deltaTime;
			if (t < 0) {
				t = 0.0f;
				Cursor.visible = false;
			}
		}

	}
}
