// Stand-in for the game engine (UnityEngine): inspector and editor attributes (no effect at run time).
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }
	public sealed class HideInInspector : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}
}
