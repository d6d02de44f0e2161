// Stand-in for the engine's sound: a source keeps its clip, settings and whether it plays; nothing is heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// A blank placeholder has no samples; Resources gives it a nominal length.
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
		// The last one-shot, so the start and tests can see what was played.
		public AudioClip oneShot { get; private set; }
		public void PlayOneShot(AudioClip clip) => oneShot = clip;
	}
}
