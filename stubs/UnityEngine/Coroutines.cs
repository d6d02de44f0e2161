// Stand-in for the game engine (UnityEngine): yield instructions and the coroutine record.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator e;
		internal string name;
		internal bool invoke, done;
		internal int frame, endOfFrame = -1;
		internal double until;
		internal AsyncOperation op;
	}
}
