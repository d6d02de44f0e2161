using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The scenes, built in code: the objects and inspector values the scripts expect.
public static class Scenes
{
	// What the scene's UI calls, by object name: a button's click, a dropdown's or field's change.
	public static readonly Dictionary<string, Action<string>> Handlers = new Dictionary<string, Action<string>>();

	public static void Register()
	{
		SceneManager.RegisterScene("Start", 0, StartScreen);
		SceneManager.RegisterScene("Level 0", 1, () => Play(false));
		SceneManager.RegisterScene("Level Testing", -1, () => Play(true));
		SceneManager.RegisterScene("Builder Scene", -1, Builder);
	}

	static GameObject Obj(string name, Transform parent, params Type[] types)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in types) Add(go, t);
		return go;
	}

	static Component Add(GameObject go, Type t) => (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);

	static T Get<T>(this GameObject go) where T : Component => go.GetComponent<T>();

	// The inspector: sets a serialized field by name.
	static void Set(object c, string field, object value)
	{
		c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);
	}

	// Gives each unset serialized GameObject or component field of c a child named after it; "field:n" makes an array of n.
	static void UI(Component c, params string[] arrays)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			string a = arrays.FirstOrDefault(s => s.StartsWith(f.Name + ":"));
			if (a != null)
			{
				Array v = Array.CreateInstance(f.FieldType.GetElementType(), int.Parse(a.Split(':')[1]));
				for (int i = 0; i < v.Length; i++) v.SetValue(Make(f.Name + " " + i, c.transform, f.FieldType.GetElementType()), i);
				Set(c, f.Name, v);
			}
			else if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null
				&& (f.FieldType == typeof(GameObject) || f.FieldType.IsSubclassOf(typeof(Component))))
				Set(c, f.Name, Make(f.Name, c.transform, f.FieldType));
		}
	}

	static object Make(string name, Transform parent, Type t)
	{
		GameObject go = Obj(name, parent);
		return t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)Add(go, t);
	}

	static Color C(float r, float g, float b) => new Color(r, g, b, 1);

	// By CubeType: White, Blue, Green, Yellow, Pink, Red, Orange.
	static Color[] Colors() => new[] { C(1, 1, 1), C(.3f, .6f, 1), C(.3f, .85f, .4f), C(1, .9f, .3f), C(1, .45f, .75f), C(1, .25f, .25f), C(1, .6f, .2f) };

	static Camera MainCamera(Transform parent) => Obj("Main Camera", parent, typeof(Camera)).Get<Camera>();

	// A pool of inactive tiles and its template, as the start screen fills them.
	static GameObject[] Pool(bool fill)
	{
		GameObject pool = Obj("Tile Pool", null), tile = Obj("Tile_Normal", null, typeof(MeshFilter), typeof(MeshRenderer));
		if (fill) ObjectPool.Preload(tile, 3100, pool.transform);
		return new[] { pool, tile };
	}

	// What the start screen keeps for the game; what an earlier scene kept is found, not made again.
	static GameObject[] Kept(bool fill)
	{
		if (GameObject.Find("Controller") == null)
			Obj("Controller", null, typeof(SteamManager), typeof(SteamControl), typeof(StatsAndAchievements), typeof(PersoClient));
		return new[] { GameObject.Find("Audio Controller") ?? Obj("Audio Controller", null, typeof(AudioController)) }.Concat(Pool(fill)).ToArray();
	}

	static void StartScreen()
	{
		Handlers.Clear();
		GameObject[] k = Kept(false);
		MainCamera(null);
		Transform ui = Obj("Canvas", null, typeof(Canvas)).transform;
		GameObject line = Obj("Line", ui, typeof(Image)), cube = Obj("Loading Cube", ui, typeof(Image)), prompt = Obj("Prompt", ui, typeof(Text));
		Obj("Open Credits Button", ui, typeof(Image));
		line.transform.localScale = new Vector3(0, 1, 1);
		cube.SetActive(false);
		prompt.Get<Text>().text = "Press any key";
		StartController s = Obj("Start Controller", null, typeof(StartController)).Get<StartController>();
		Set(s, "line", line.transform);
		Set(s, "audioController", k[0]);
		Set(s, "tileParent", k[1]);
		Set(s, "tilePrefab", k[2]);
		Set(s, "cube", cube);
		Set(s, "prompt", prompt);
	}

	// "Level 0", or "Level Testing" which also holds what the start screen would have kept (as does "Level 0" when the start screen kept nothing).
	static void Play(bool testing)
	{
		Handlers.Clear();
		GameObject[] k = testing || GameObject.Find("Tile Pool") == null ? Kept(true) : null;
		Transform rt = Obj("Rotations", null).transform;
		// Facing by Direction N, E, S, W; then the camera's two poses: behind the cube, and above it.
		Transform[] r = Enumerable.Range(0, 6).Select(i => Obj("Rotation " + i, rt).transform).ToArray();
		for (int i = 0; i < 4; i++) r[i].rotation = Quaternion.Euler(0, 90 * i, 0);
		r[4].localPosition = new Vector3(0, 26, -8);
		r[4].localRotation = Quaternion.Euler(73, 0, 0);
		r[5].localPosition = new Vector3(0, 40, 0);
		r[5].localRotation = Quaternion.Euler(90, 0, 0);
		Transform[] r4 = r.Take(4).ToArray();
		Color[] colors = Colors();

		GameObject cp = Obj("Camera Parent", null, typeof(CameraController));
		Camera main = MainCamera(cp.transform);
		Set(cp.Get<CameraController>(), "uiCamera", Obj("UI Camera", main.transform, typeof(Camera)).Get<Camera>());
		Set(cp.Get<CameraController>(), "rotationTransforms", r);

		GameObject orb = Obj("Orb", null, typeof(OrbController), typeof(Light), typeof(ParticleSystem), typeof(AudioSource));
		Obj("Orb_2", orb.transform, typeof(Light));
		Set(orb.Get<OrbController>(), "orbColors", colors);
		Set(orb.Get<OrbController>(), "onEmissionColors", colors);

		Transform ac = Obj("Activation Cubes", null).transform;
		GameObject[] helpers = new[] { "Blue", "Green", "Yellow", "Pink", "Red" }.Select(n => Obj(n, ac, typeof(MeshFilter), typeof(MeshRenderer))).ToArray();
		foreach (GameObject h in helpers) h.SetActive(false);

		GameObject enemy = Obj("Enemy", null, typeof(Enemy), typeof(AudioSource), typeof(MeshFilter), typeof(MeshRenderer));
		enemy.SetActive(false);
		Set(enemy.Get<Enemy>(), "emissionOnColor", colors[5]);
		Set(enemy.Get<Enemy>(), "emissionOffColor", C(0, 0, 0));

		// Their OnEnables run in this order: the cube list and zones before the level is read.
		GameObject gc = Obj("Controllers", null, typeof(CubeController), typeof(ZoneController), typeof(CubeVisualsController),
			typeof(CubeNeighbours), typeof(VisualsController), typeof(TileVisuals), typeof(TileDistanceController), typeof(TileValidation),
			typeof(TilePulseController), typeof(Timing), typeof(CubeElevator), typeof(CubePulse), typeof(InstalledCubeController),
			typeof(CubeHeight), typeof(CubeDeath), typeof(CubeReturn), typeof(CubePortal), typeof(CubeDoor), typeof(CubeSwap),
			typeof(Teleport), typeof(CubeActivation), typeof(InputController), typeof(EnemyController), typeof(DoorProgress),
			typeof(EasyMode), typeof(SceneController), typeof(LevelController));
		Set(gc.Get<CubeController>(), "offEmissionColors", colors);
		Set(gc.Get<CubeNeighbours>(), "cubeLayerMask", (LayerMask)(1 << 8));
		foreach (string n in new[] { "Orange", "Blue", "Green", "Pink", "Yellow", "Red" })
			Set(gc.Get<TileVisuals>(), "emission" + n, colors[(int)Enum.Parse(typeof(CubeType), n)]);
		Set(gc.Get<CubeSwap>(), "rotationTransforms", r4);
		Set(gc.Get<CubeSwap>(), "orbColors", colors);
		Set(gc.Get<CubeSwap>(), "onEmissionColors", colors);
		Set(gc.Get<Teleport>(), "onEmissionColors", colors);
		Set(gc.Get<CubeActivation>(), "cubesForActivating", helpers);
		Set(gc.Get<EnemyController>(), "enemyPrefab", enemy);
		UI(gc.Get<CubeDeath>());
		UI(gc.Get<CubeSwap>());
		gc.transform.FindChild("ringCanvas").gameObject.SetActive(false);

		GameObject pc = Obj("Particles", null, typeof(ParticleController));
		Set(pc.Get<ParticleController>(), "particlesTrans", pc.transform);
		foreach (string n in new[] { "White", "Blue", "Green", "Pink", "Yellow", "Red" })
			Obj("Part_1_" + n, pc.transform, typeof(ParticleSystem));
		GameObject bg = Obj("Cloud Particles", null, typeof(BackgroundParticleController));
		Set(bg.Get<BackgroundParticleController>(), "secondaryParticles", new[] { Obj("Secondary Particles", bg.transform, typeof(ParticleSystem)) });
		Set(bg.Get<BackgroundParticleController>(), "highParticles", new[] { Obj("High Particles", bg.transform, typeof(ParticleSystem)) });

		Introduction intro = Obj("Tutorial", null, typeof(Introduction)).Get<Introduction>();
		GameObject marker = Obj("Waypoint Marker", null, typeof(MeshFilter), typeof(MeshRenderer));
		marker.SetActive(false);
		Set(intro, "waypointMarker", marker);
		UI(intro);
		intro.transform.FindChild("enterText").gameObject.SetActive(false);

		StoryTextController story = Obj("Story", null, typeof(StoryTextController)).Get<StoryTextController>();
		Set(story, "rotations", r4);
		UI(story);
		UI(Obj("Hints", null, typeof(HintsController)).Get<HintsController>());
		DoorPreviewController door = Obj("Door Preview", null, typeof(DoorPreviewController)).Get<DoorPreviewController>();
		Set(door, "rotationTransforms", r4);
		UI(door, "progressMarkers:4");

		// At the centre of the zone-100 finale, with the fade's canvas clear.
		EndController end = Obj("End", null, typeof(EndController), typeof(AudioSource)).Get<EndController>();
		end.transform.position = new Vector3(202, 0.5f, 738);
		GameObject[] endCubes = Enumerable.Range(0, 4).Select(i => Obj("End Cube " + i, end.transform, typeof(MeshFilter), typeof(MeshRenderer))).ToArray();
		foreach (GameObject c in endCubes) c.SetActive(false);
		Set(end, "cubes", endCubes);
		UI(end, "orbs:4", "particleSystems:10", "sparkParticleSystems:5");
		Obj("EndCube", end.transform, typeof(MeshFilter), typeof(MeshRenderer));
		Obj("Sparkle_Particle_System", end.transform, typeof(ParticleSystem));
		Obj("Credits Panel", end.transform, typeof(Image));
		end.transform.FindChild("canvasGroup").gameObject.Get<CanvasGroup>().alpha = 0;

		GameObject music = Obj("Background Audio", null, typeof(AudioSource)), second = Obj("Second Source", null, typeof(AudioSource));
		Obj("Cursor", null, typeof(CursorVisibility));

		// The menu: MenuControl first, SettingsLoader last so the pages' Starts run before it.
		GameObject menu = Obj("Menu Container", null, typeof(AudioSource), typeof(Canvas), typeof(MenuControl), typeof(Menu), typeof(Prompt),
			typeof(ExitPrompt), typeof(SettingsControl), typeof(GameplaySettings), typeof(GraphicsSettings), typeof(AudioSettings),
			typeof(ControlsSettings), typeof(SettingsLoader));
		MenuControl mc = menu.Get<MenuControl>();
		mc.menuStage = MenuStage.Off;
		mc.settingsStage = SettingsStage.Title;
		mc.backgroundColors = new[] { C(.2f, .2f, .2f), C(.6f, .6f, .6f) };
		mc.cubeColors = colors;
		foreach (Component c in new Component[] { menu.Get<Menu>(), menu.Get<Prompt>(), menu.Get<ExitPrompt>(), menu.Get<SettingsControl>(), menu.Get<GameplaySettings>() })
			UI(c);
		UI(menu.Get<GraphicsSettings>(), "resolutionValuePanels:2", "resolutionValueTexts:2", "resolutionArrows:2", "bgQualityValuePanels:3",
			"bgQualityArrows:2", "aaValuePanels:4", "aaArrows:2", "vsyncValuePanels:2", "vsyncArrows:2", "shadowsValuePanels:4", "shadowsArrows:2");
		Slider fov = menu.transform.FindChild("fovSlider").gameObject.Get<Slider>();
		fov.minValue = 35;
		fov.maxValue = 90;
		Set(mc, "allImages", menu.GetComponentsInChildren<Image>());

		if (testing)
		{
			AudioController a = k[0].Get<AudioController>();
			Set(a, "backgroundStaticSource", orb.Get<AudioSource>());
			Set(a, "backgroundTrackSource", music.Get<AudioSource>());
			Set(a, "backgroundSecondSource", second.Get<AudioSource>());
			Set(a, "menuSource", menu.Get<AudioSource>());
		}
	}

	static void Builder()
	{
		Handlers.Clear();
		// The builder keeps the audio, as the start screen does, for the play it opens.
		UnityEngine.Object.DontDestroyOnLoad(Kept(true)[0]);
		Obj("EventSystem", null, typeof(EventSystem));
		// Rotations by CameraDirection: All, North, East, South, West.
		Transform dt = Obj("Directions", null).transform;
		Transform[] d = Enumerable.Range(0, 5).Select(i => Obj("Direction " + i, dt).transform).ToArray();
		for (int i = 1; i < 5; i++) d[i].rotation = Quaternion.Euler(0, 90 * (i - 1), 0);
		GameObject cp = Obj("Camera Parent", null, typeof(CameraController_Builder));
		Camera cam = MainCamera(cp.transform);
		cam.orthographic = true;
		cam.orthographicSize = 20;
		Set(cp.Get<CameraController_Builder>(), "directions", d);

		GameObject gc = Obj("Controllers", null, typeof(ZoneController), typeof(CubeController), typeof(CubeNeighbours), typeof(CubeVisualsController),
			typeof(VisualsController), typeof(TileVisuals), typeof(InstalledCubeController), typeof(Timing), typeof(LevelController), typeof(SceneController));
		Set(gc.Get<CubeController>(), "offEmissionColors", Colors());
		Set(gc.Get<CubeNeighbours>(), "cubeLayerMask", (LayerMask)(1 << 8));
		LevelController lc = gc.Get<LevelController>();
		SceneController sc = gc.Get<SceneController>();

		Transform ui = Obj("Builder UI", null, typeof(Canvas)).transform;
		UI(cp.Get<CameraController_Builder>());
		// Options in TileType order up to Teleport, the types the builder draws, one cursor for each.
		Dropdown type = Obj("Type Dropdown", ui, typeof(Dropdown)).Get<Dropdown>();
		string[] types = Enum.GetNames(typeof(TileType)).TakeWhile(n => n != "Hole").ToArray();
		type.options = types.Select(n => new Dropdown.OptionData(n)).ToList();
		type.value = (int)TileType.Normal;
		Transform ct = Obj("Cursors", null).transform;
		GameObject[] cursors = types.Concat(new[] { "Relic", "Start", "Cube" }).Select(n => Obj(n + " Cursor", ct, typeof(MeshFilter), typeof(MeshRenderer))).ToArray();
		foreach (GameObject c in cursors) c.SetActive(c == cursors[1]);

		MouseController_Builder mouse = Obj("Mouse", null, typeof(MouseController_Builder)).Get<MouseController_Builder>();
		Set(mouse, "cursorPrefabs", cursors.Take(types.Length).ToArray());
		Set(mouse, "typeDropdown", type);
		mouse.cursor = cursors[1];
		UI(mouse);
		BuildModeController_Builder build = Obj("Build Mode", ui, typeof(BuildModeController_Builder)).Get<BuildModeController_Builder>();
		Set(build, "typeDropdown", type);
		GameObject doorPanel = Obj("Door Index Panel", ui, typeof(Image));
		Set(build, "doorIndexPanel", doorPanel.Get<Image>());
		Set(build, "doorIndexText", Obj("Door Index Field", doorPanel.transform, typeof(InputField)).Get<InputField>());
		UI(build);
		GameObject save = Obj("Level Save Panel", ui), load = Obj("Level Load Panel", ui);
		Set(lc, "levelSavePanel", save);
		Set(lc, "levelLoadPanel", load);
		Dropdown levels = Obj("Level Dropdown", load.transform, typeof(Dropdown)).Get<Dropdown>();
		levels.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Level 0") };
		Set(lc, "levelDropdown", levels);

		Handlers["Type Dropdown"] = s => build.SetMode();
		Button(ui, "Select Button", build.SetMode_Select);
		Button(ui, "Cancel Mode Button", build.SetMode_Cancel);
		Button(ui, "Zone Button", build.SetMode_Zone);
		Button(doorPanel.transform, "Save Door Index Button", build.SaveDoorIndex);
		Button(ui, "Relic Button", () => { build.SetMode_Relic("Relic"); mouse.SetCursorForObjects(cursors[types.Length]); mouse.SetDrag(false); });
		Button(ui, "Start Button", () => { build.SetMode_Start("Start"); mouse.SetCursorForObjects(cursors[types.Length + 1]); mouse.SetDrag(false); });
		Button(ui, "Cube Button", () => { build.SetMode_Cube("Cube"); mouse.SetCursorForObjects(cursors[types.Length + 2]); mouse.SetDrag(false); });
		Button(ui, "Cage Button", () => build.SetRelicType(true));
		Button(ui, "Particle Button", () => build.SetRelicType(false));
		Button(ui, "Raise Height Button", build.RaiseTileHeight);
		Button(ui, "Lower Height Button", build.LowerTileHeight);
		Button(ui, "Next Color Button", build.NextColor);
		Button(ui, "Previous Color Button", build.PreviousColor);
		Button(ui, "Next Direction Button", cp.Get<CameraController_Builder>().NextDirection);
		Button(ui, "Previous Direction Button", cp.Get<CameraController_Builder>().PreviousDirection);
		Button(ui, "Save Button", lc.SaveButtonPressed);
		Button(save.transform, "Save Level Button", lc.SaveLevel);
		Button(save.transform, "Cancel Save Button", lc.CancelButtonPressed);
		Button(ui, "Load Button", () => load.SetActive(true));
		Button(load.transform, "Load Level Button", lc.LoadLevel);
		Button(load.transform, "Cancel Load Button", lc.CancelButtonPressed);
		Obj("Level Name Field", save.transform, typeof(InputField));
		Handlers["Level Name Field"] = s => lc.SetLevelName(s);
		Button(ui, "Clear Button", lc.ClearLevel);
		Button(ui, "Test Button", sc.TestButtonPressed);
		Button(ui, "Test Build Button", lc.TestButtonPressed);
		Button(ui, "Exit Button", lc.ExitBuilderButtonPressed);
		Button(ui, "Play Level Button", sc.ExitBuilderScene);
		Button(ui, "Reload Button", gc.Get<VisualsController>().DestroyAllTileGameObjects);
		doorPanel.SetActive(false);
		save.SetActive(false);
		load.SetActive(false);
	}

	static void Button(Transform parent, string name, Action onClick)
	{
		Obj(name, parent, typeof(Image));
		Handlers[name] = s => onClick();
	}
}
