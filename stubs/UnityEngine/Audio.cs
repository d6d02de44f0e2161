// Stand-in for the engine's sound: a source keeps its clip, settings and whether it plays; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// A placeholder has no samples; the start or a test may give it a length.
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) { }
	}
}
