using UnityEngine;

// Audio page of the settings menu; audioIndex is its selected row.
public class AudioSettings : MonoBehaviour
{
	public static AudioSettings Instance { get; protected set; }

	private int audioIndex = 0;

	void OnEnable()
	{
		if (Instance != null)
		{
			Debug.LogError("-- AudioSettings -- You cannot have two of these");
			return;
		}

		Instance = this;
	}

	// The master volume scales the background and sound effects volumes.
	public void LoadAudioSettings(Settings settings)
	{
		AudioController.Instance.BackgroundVolume = settings.MasterVolume * settings.BackgroundVolume;
		AudioController.Instance.SoundEffectsVolume = settings.MasterVolume * settings.SoundEffectsVolume;
	}

	public void Reset()
	{
		audioIndex = 0;
	}
}
