// Stand-in for the engine's particle systems: play and stop state and the main module's values; nothing is drawn.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local, World, Custom }

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public sealed class ParticleSystem : Component
	{
		int maxParticles = 1000;
		ParticleSystemSimulationSpace simulationSpace;
		MinMaxGradient startColor = new Color(1, 1, 1, 1);

		public bool isPlaying { get; private set; }
		public MainModule main => new MainModule(this);

		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = true; }
		/// <summary>
		/// stopBehavior is ignored here. In Unity, StopEmittingAndClear also removes the particles
		/// that are still alive.
		/// </summary>
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = false; }
		ParticleSystem[] Systems(bool withChildren) => withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new[] { this };

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
			public ParticleSystemSimulationSpace simulationSpace { get => ps.simulationSpace; set => ps.simulationSpace = value; }
			public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}
}
