// Stand-in for the engine's particle systems: the main module's values; nothing is drawn.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local, World }

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	public sealed class ParticleSystem : Component
	{
		int maxParticles = 1000;
		ParticleSystemSimulationSpace simulationSpace;
		MinMaxGradient startColor;

		public MainModule main => new MainModule(this);

		public void Play() { }
		public void Play(bool withChildren) { }
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { }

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
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient();
		}
	}
}
