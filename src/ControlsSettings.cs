using UnityEngine;

// Controls page of the settings menu; controlsIndex is its selected row.
public class ControlsSettings : MonoBehaviour
{
	public static ControlsSettings Instance { get; protected set; }

	private int controlsIndex = 0;

	void OnEnable()
	{
		if (Instance != null)
		{
			Debug.LogError("-- ControlsSettings -- You cannot have two of these");
			return;
		}

		Instance = this;
	}

	public void Reset()
	{
		controlsIndex = 0;
	}
}
