using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Runs the game from standard input, one command a line; tests call Boot and Run.
public static class Driver
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		if (args.Length > 0) SceneManager.LoadScene(args[0]);
		else SceneManager.LoadScene(0);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try { Run(line); }
			catch (Exception e) { Debug.LogError(e.Message); }
		}
		Step(60);
		Engine.Quit();
	}

	// A fresh engine with saved data in a new temporary folder, then the scene.
	public static void Boot(string scene)
	{
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
		Scenes.Register();
		SceneManager.LoadScene(scene);
	}

	public static void Step(int frames)
	{
		for (int i = 0; i < frames && !Engine.QuitRequested; i++) Engine.Frame();
	}

	// Return, hold UpArrow 30, hold mouse 0 (until release mouse 0), wait 120, mouse 400 300, click 0, scroll 1,
	// press Save Button, select Type Dropdown 2, type Door Index Field 3, overlay on (the Steam overlay; off closes it).
	public static void Run(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) { Step(1); return; }
		string last = w[w.Length - 1], name = string.Join(" ", w, 1, Math.Max(0, w.Length - 2));
		switch (w[0])
		{
			case "wait": Step(int.Parse(w[1])); break;
			case "mouse": Input.SetMousePosition(new Vector3(F(w[1]), F(w[2]), 0)); Step(1); break;
			case "click": Run("hold mouse " + w[1] + " 1"); break;
			case "hold":
				int n = w[1] == "mouse" ? 3 : 2;
				Hold(w, true);
				if (w.Length <= n) { Step(1); break; }
				Step(int.Parse(w[n])); Hold(w, false); Step(1); break;
			case "release": Hold(w, false); Step(1); break;
			case "overlay": Steamworks.SteamAPI.SetOverlayActive(w[1] == "on"); Step(1); break;
			case "scroll": Input.SetAxis("Mouse ScrollWheel", F(w[1])); Step(1); Input.SetAxis("Mouse ScrollWheel", 0); break;
			case "press": Ui(string.Join(" ", w, 1, w.Length - 1), null, null); break;
			case "select": Ui(name, go => go.GetComponent<Dropdown>().value = int.Parse(last), last); break;
			case "type": Ui(name, go => go.GetComponent<InputField>().text = last, last); break;
			default: Run("hold " + w[0] + " 1"); break;
		}
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	// w[1] is a key name, or "mouse" and a button.
	static void Hold(string[] w, bool held)
	{
		if (w[1] == "mouse") Input.SetMouseButton(int.Parse(w[2]), held);
		else Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), held);
	}

	// Sets an active UI object by name and calls the handler its scene wired to it, during a frame as the UI does.
	static void Ui(string name, Action<GameObject> set, string arg)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) { Debug.LogError("No active UI object named " + name); Step(1); return; }
		Action h = null;
		h = () =>
		{
			Engine.OnFrame -= h;
			try
			{
				if (set != null) set(go);
				Action<string> a;
				if (Scenes.Handlers.TryGetValue(name, out a)) a(arg);
			}
			catch (Exception e) { Debug.LogError(e.ToString()); }
		};
		Engine.OnFrame += h;
		Engine.Frame();
	}
}
