// Stand-in for the engine's UI event system: the current one, and whether the pointer is over the UI (set by the start).
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public bool pointerOverGameObject;
		public bool IsPointerOverGameObject() => pointerOverGameObject;
		void OnEnable() => current = this;
		void OnDisable() { if (current == this) current = null; }
	}
}

namespace UnityEngine.Assertions
{
	// No member is used; the namespace needs a type to exist.
	public static class Assert { }
}
