// Stand-in for the engine's UI event system: the current one; nothing is drawn, so the pointer is never over the UI.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public bool IsPointerOverGameObject() => false;
		void OnEnable() => current = this;
		void OnDisable() { if (current == this) current = null; }
	}
}

namespace UnityEngine.Assertions
{
	// No member is used; the namespace needs a type to exist.
	public static class Assert { }
}
