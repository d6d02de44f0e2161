// Stand-in for the game engine (UnityEngine): Component, Behaviour and MonoBehaviour with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour m) Engine.Refresh(m);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => Named(methodName);
		public Coroutine StartCoroutine(string methodName, object value) => Named(methodName, value);
		Coroutine Named(string methodName, params object[] args)
		{
			var mi = Engine.Method(GetType(), methodName, args.Length);
			if (mi == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.StartRoutine(this, (IEnumerator)Engine.Call(this, mi, args), methodName);
		}

		public void StopCoroutine(IEnumerator routine) => Engine.Stop(this, c => c.e == routine);
		public void StopCoroutine(string methodName) => Engine.Stop(this, c => !c.invoke && c.name == methodName);
		public void StopAllCoroutines() => Engine.Stop(this, c => !c.invoke);
		public void Invoke(string methodName, float time) =>
			Engine.routines.Add(new Coroutine { owner = this, name = methodName, invoke = true, frame = Engine.frame, until = Time.now + time });
	}
}
