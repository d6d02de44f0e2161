// Stand-in for the engine's quality settings and a few of its enums: the values are kept, nothing is rendered.
namespace UnityEngine
{
	public enum ShadowQuality { Disable, HardOnly, All }

	public enum ShadowResolution { Low, Medium, High }

	public enum ThreadPriority { Low }

	public enum HideFlags { HideAndDontSave }

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
		public static ShadowQuality shadows { get; set; }
		public static ShadowResolution shadowResolution { get; set; }
		public static int shadowCascades { get; set; }
	}
}
