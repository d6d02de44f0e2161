// Stand-in for the game engine (UnityEngine): keyboard and mouse state, fed by the start and tests.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		A, C, D, E, F, H, Q, R, S, X, Alpha1, Alpha2, Alpha3, Alpha4, BackQuote,
		UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, Escape, Return, Space
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }
		public static bool anyKeyDown => keysDown.Count > 0 || buttonsDown.Count > 0;
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
		public static bool GetMouseButton(int button) => buttons.Contains(button);
		public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
		public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;

		// A press shows as "down" until the end of the next frame; the key stays held until released.
		public static void SetKey(KeyCode key, bool held)
		{
			if (!held) keys.Remove(key);
			else if (keys.Add(key)) keysDown.Add(key);
		}
		public static void SetMouseButton(int button, bool held)
		{
			if (held ? buttons.Add(button) : buttons.Remove(button)) (held ? buttonsDown : buttonsUp).Add(button);
		}
		// "Mouse X"/"Mouse Y" give the pointer's movement in the frame it moves.
		public static void SetMousePosition(Vector3 p) { axes["Mouse X"] = p.x - mousePosition.x; axes["Mouse Y"] = p.y - mousePosition.y; mousePosition = p; }
		public static void SetAxis(string name, float value) => axes[name] = value;

		internal static void EndFrame() { keysDown.Clear(); buttonsDown.Clear(); buttonsUp.Clear(); axes.Remove("Mouse X"); axes.Remove("Mouse Y"); }
		internal static void Reset() { EndFrame(); keys.Clear(); buttons.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
	}
}
