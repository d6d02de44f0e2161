using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows story lines above the cubes, one dash-separated piece at a time in a random order, tinted
/// by cube type. For each level index, texts must be shown in the order the XML lists them. Only
/// one text is on screen at a time; later ones wait in coQueue.
/// </summary>
public class StoryTextController : MonoBehaviour {

	//holds all texts
	Dictionary<int, Dictionary<CubeType, List<string>>> textMap;
	Dictionary<int, bool> isCharUsedMap;
	//type to color map
	Dictionary<CubeType, string> colorMap;
	//map to hold order that cube types type colelcted
	Dictionary<int, List<CubeType>> typeOrderMap;
	List<CubeType> collectedEarly;

	//prefab for text canvas
	[SerializeField]
	Canvas canvas;
	//prefab fade text object
	[SerializeField]
	Text fadeText;
	//prefab notification text object
	[SerializeField]
	Text mainText;
	int textVisible;

	/// <summary>
	/// Each entry holds every coroutine of one text: one fade-in per piece plus its FadeOutTimer,
	/// which starts the next entry.
	/// </summary>
	Queue<List<IEnumerator>> coQueue;
	/// <summary>
	/// True from the moment a block starts until a FadeOutTimer finds the queue empty.
	/// </summary>
	bool coRunning;

	Transform cubeTrans { get { return CubeVisualsController.Instance.CubeGameObject.transform; } }

	//scene cameras
	[SerializeField]
	Transform[] rotations;

	//canvases
	List<Canvas> canvases;

	/// <summary>
	/// LoadTexts creates the maps before its first yield but fills them over later frames. The
	/// callbacks below index textMap by level directly, so that level's entry must be loaded before
	/// they fire.
	/// </summary>
	void Start() {

		collectedEarly = new List<CubeType>();
		coQueue = new Queue<List<IEnumerator>>();
		//color hexcode strings
		colorMap = new Dictionary<CubeType, string>();
		//white
		colorMap.Add(CubeType.White, "B6B6B6");
		//blue
		colorMap.Add(CubeType.Blue, "89C6CA");
		//green
		colorMap.Add(CubeType.Green, "8DD09E");
		//pink
		colorMap.Add(CubeType.Pink, "DB94C0");
		//yellow
		colorMap.Add(CubeType.Yellow, "D4D48B");
		//red
		colorMap.Add(CubeType.Red, "D08181");

		//initialize canvas holder
		canvases = new List<Canvas>();

		//load the texts
		StartCoroutine(LoadTexts());

		//register a swap callback
		CubeController.Instance.RegisterControlChangedCallback(OnControlSwapped);
		//register a collect relic callback
		VisualsController.Instance.RegisterRelicCollectedCallback(OnRelicCollected);
	}

	void OnControlSwapped(int index, CubeType type) {
		//only care if the cube type is White and swapped to
		if (type != CubeType.White)
			return;

		//return if we dont have this map or the text we need to show
		if (!textMap[index].ContainsKey(type))
			return;
		// The number of texts left for a type always equals how often that type still appears in
		// the order list, since each shown text removes one of each. A non-empty list here
		// therefore means the order list is not empty.
		if (textMap[index][type].Count == 0)
			return;

		//ensure we have the right color in front
		if (type != typeOrderMap[index][0]) {
			//if its further back, put this in the queue to name later
			for (int i = 0; i < typeOrderMap[index].Count; i++) {
				// Collected out of turn: remember it and show it once everything ahead of it has
				// been shown.
				if (type == typeOrderMap[index][i]) {
					collectedEarly.Add(type);
					break;
				}
			}
			return;
		}

		//create new canvas
		GameObject newCanvas = ObjectPool.Spawn(canvas.gameObject, new Vector3(cubeTrans.position.x, cubeTrans.position.y + 5, cubeTrans.position.z), rotations[(int)CameraController.Instance.CamDirection].rotation);

		//create char lists
		List<Text> fadeTextElements = new List<Text>();
		//order map
		isCharUsedMap = new Dictionary<int, bool>();

		//split our given string
		string[] nonCannedMainStringChars = textMap[index][type][0].Split('-');

		//create main char elements
		for (int i = 0; i < nonCannedMainStringChars.Length; i++) {
			// One Text per piece, all stacked on the canvas. Each draws the whole line with every
			// other piece transparent, so the pieces keep their places in the line.
			isCharUsedMap.Add(i, false);
			GameObject newObj = ObjectPool.Spawn(fadeText.gameObject, newCanvas.transform.position, newCanvas.transform.rotation);
			newObj.transform.SetParent(newCanvas.transform);
			fadeTextElements.Add(newObj.GetComponent<Text>());
		}

		//remove the text and type entry
		textMap[index][type].Remove(textMap[index][type][0]);
		// Removing the front order entry together with the text keeps the count invariant above.
		typeOrderMap[index].RemoveAt(0);

		//create IEnumerators for character fade
		List<IEnumerator> cos = new List<IEnumerator>();

		Dictionary<int, int> orderMap = ShuffleOrder(nonCannedMainStringChars);

		//add fadein cos
		for (int i = 0; i < nonCannedMainStringChars.Length; i++) {
			// Piece i waits orderMap[i] / 8 seconds, so a 4-piece line starts its pieces between 0
			// and 0.375 seconds.
			cos.Add(FadeIn(nonCannedMainStringChars, i, orderMap[i], fadeTextElements, type));
		}
		//add single coroutine to do timing and despawn
		cos.Add(FadeOutTimer(nonCannedMainStringChars, orderMap, fadeTextElements, newCanvas, type));

		//enqueue this block
		coQueue.Enqueue(cos);

		//show the next text now if its type was collected early
		if (typeOrderMap[index].Count > 0 && collectedEarly.Contains(typeOrderMap[index][0])) {
			collectedEarly.Remove(typeOrderMap[index][0]);
			// White entries are replayed through the swap handler, other colours through the relic
			// handler.
			if (typeOrderMap[index][0] == CubeType.White)
				OnControlSwapped(index, CubeType.White);
			else
				OnRelicCollected(index, typeOrderMap[index][0]);
		}

		//start the character fade coroutines
		if (!coRunning) {
			// Later blocks are started by FadeOutTimer, not here.
			coRunning = true;

			//list of coroutines
			List<IEnumerator> new_cos = coQueue.Dequeue();
			for (int i = 0; i < new_cos.Count; i++)
				StartCoroutine(new_cos[i]);
		}
	}

	/// <summary>
	/// Same flow as OnControlSwapped, but for any cube type, White included.
	/// </summary>
	void OnRelicCollected(int index, CubeType type) {

		//return if we dont have this map or the text we need to show
		if (!textMap[index].ContainsKey(type))
			return;
		if (textMap[index][type].Count == 0)
			return;

		//ensure we have the right color in front
		if (type != typeOrderMap[index][0]) {
			//if its further back, put this in the queue to name later
			for (int i = 0; i < typeOrderMap[index].Count; i++) {
				if (type == typeOrderMap[index][i]) {
					collectedEarly.Add(type);
					break;
				}
			}
			return;
		}

		//create new canvas
		GameObject newCanvas = ObjectPool.Spawn(canvas.gameObject, new Vector3(cubeTrans.position.x, cubeTrans.position.y + 5, cubeTrans.position.z), rotations[(int)CameraController.Instance.CamDirection].rotation);

		//create char lists
		List<Text> fadeTextElements = new List<Text>();
		//order map
		isCharUsedMap = new Dictionary<int, bool>();

		//split our given string
		string[] nonCannedMainStringChars = textMap[index][type][0].Split('-');

		//create main char elements
		for (int i = 0; i < nonCannedMainStringChars.Length; i++) {
			isCharUsedMap.Add(i, false);
			GameObject newObj = ObjectPool.Spawn(fadeText.gameObject, newCanvas.transform.position, newCanvas.transform.rotation);
			newObj.transform.SetParent(newCanvas.transform);
			fadeTextElements.Add(newObj.GetComponent<Text>());
		}

		//remove the text and type entry
		textMap[index][type].Remove(textMap[index][type][0]);
		typeOrderMap[index].RemoveAt(0);

		//create IEnumerators for character fade
		List<IEnumerator> cos = new List<IEnumerator>();

		Dictionary<int, int> orderMap = ShuffleOrder(nonCannedMainStringChars);

		//add fadein cos
		for (int i = 0; i < nonCannedMainStringChars.Length; i++) {
			cos.Add(FadeIn(nonCannedMainStringChars, i, orderMap[i], fadeTextElements, type));
		}
		//add single coroutine to do timing and despawn
		cos.Add(FadeOutTimer(nonCannedMainStringChars, orderMap, fadeTextElements, newCanvas, type));

		//enqueue this block
		coQueue.Enqueue(cos);

		//show the next text now if its type was collected early
		if (typeOrderMap[index].Count > 0 && collectedEarly.Contains(typeOrderMap[index][0])) {
			collectedEarly.Remove(typeOrderMap[index][0]);
			if (typeOrderMap[index][0] == CubeType.White)
				OnControlSwapped(index, CubeType.White);
			else
				OnRelicCollected(index, typeOrderMap[index][0]);
		}

		//start the character fade coroutines
		if (!coRunning) {
			coRunning = true;

			//list of coroutines
			List<IEnumerator> new_cos = coQueue.Dequeue();
			for (int i = 0; i < new_cos.Count; i++)
				StartCoroutine(new_cos[i]);
		}
	}

	/// <summary>
	/// Returns a random permutation of 0..n-1 keyed by piece index; for 3 pieces it may give {0:2,
	/// 1:0, 2:1}. Split always yields at least one piece, so n is never zero here.
	/// </summary>
	Dictionary<int, int> ShuffleOrder(string[] chars) {
		Dictionary<int, int> ret = new Dictionary<int, int>();

		int[] nums = new int[chars.Length];
		for (int i = 0; i < nums.Length; i++)
			nums[i] = i;

		for (int i = 0; i < nums.Length; i++) {
			int a = nums[i];
			// The int overload excludes the maximum, so b lies in [i, n-1].
			int b = Random.Range(i, nums.Length);
			nums[i] = nums[b];
			nums[b] = a;
		}

		for (int i = 0; i < chars.Length; i++)
			ret.Add(i, nums[i]);

		return ret;
	}

	IEnumerator FadeIn(string[] characters, int visibleChar, int waitTimeMultiplier, List<Text> fadeTextElements, CubeType type) {

		// This is the shared canvas. Every piece's coroutine repositions it, so the last one to
		// run decides where it ends up.
		Transform trans = fadeTextElements[0].gameObject.transform.parent;

		trans.localRotation = rotations[(int)CameraController.Instance.CamDirection].rotation;

		// Hover 5 units above the midpoint between the current cube and the first cube of this
		// type, or above that cube when it is the current one. If no cube matches, the canvas
		// stays where it was spawned.
		for (int i = 0; i < CubeController.Instance.Cubes.Count; i++) {
			if (CubeController.Instance.Cubes[i].CubeType == type) {
				if (CubeController.Instance.Cubes[i] != CubeController.Instance.CurrentCube) {
					Vector3 newPos = (CubeVisualsController.Instance.cubeMap[CubeController.Instance.CurrentCube].transform.position + CubeVisualsController.Instance.cubeMap[CubeController.Instance.Cubes[i]].transform.position) / 2;
					newPos.y += 5;
					trans.position = newPos;
				} else {
					Vector3 newPos = CubeVisualsController.Instance.cubeMap[CubeController.Instance.Cubes[i]].transform.position;
					newPos.y += 5;
					trans.position = newPos;
				}
				break;
			}
		}

		for (int i = 0; i < fadeTextElements.Count; i++)
			fadeTextElements[i].transform.localPosition = Vector3.zero;

		// Slot 3 waits 3 / 8 = 0.375 seconds.
		yield return new WaitForSeconds(waitTimeMultiplier / 8f);

		//alpha fade
		float fade = 0.5f;
		//color fade
		float colorFloat = 0.1f;
		// colorFloat rises from 0.1 by deltaTime / 0.5, so the fade lasts about 0.4 seconds. Lerp
		// clamps, so the last frame can reach alpha 255. At colorFloat 0.5 the alpha byte is 127,
		// written as 7F after the six-digit colour.
		while (colorFloat < 0.9f) {
			colorFloat += Time.deltaTime / fade;
			int colorInt = (int)(Mathf.Lerp(0, 1, colorFloat) * 255);
			// Appending to a null string in C# treats it as empty.
			string fullString = null;

			for (int i = 0; i < characters.Length; i++) {
				if (i == visibleChar)
					fullString += "<color=\"#" + colorMap[type] + string.Format("{0:X}", colorInt) + "\">" + characters[i] + "</color>";
				else
					fullString += "<color=\"#FFFFFF00\">" + characters[i] + "</color>";
			}

			fadeTextElements[visibleChar].text = fullString;
		
			yield return null;
		}
	}

	IEnumerator FadeOutTimer(string[] characters, Dictionary<int, int> orderMap, List<Text> fadeTextElements, GameObject newCanvas, CubeType type) {
		// Five seconds after the block starts, counting the fade-in delays.
		yield return new WaitForSeconds(5);

		//fade out
		for (int i = 0; i < characters.Length; i++) {
			// Same orderMap as the fade-in, so pieces leave in the order they arrived.
			StartCoroutine(FadeOut(characters, i, orderMap[i], fadeTextElements, type));
		}

		// The next text waits until these pieces have faded out, 3 seconds on.
		yield return new WaitForSeconds(3);

		//check queue
		//queue up next fadein
		if (coQueue.Count > 0) {
			List<IEnumerator> new_cos = coQueue.Dequeue();
			for (int i = 0; i < new_cos.Count; i++) {
				StartCoroutine(new_cos[i]);
			}
		} else
			coRunning = false;

		//then despawn
		// The canvas is despawned 3 seconds after the fade-outs start.
		ObjectPool.Despawn(newCanvas);
	}

	IEnumerator FadeOut(string[] characters, int visibleChar, int waitTimeMultiplier, List<Text> fadeTextElements, CubeType type) {

		yield return new WaitForSeconds(waitTimeMultiplier / 8f);

		//alpha fade
		float fade = 0.5f;
		//color fade
		float colorFloat = 0.1f;
		// Runs about 0.45 seconds with alpha falling toward 0. X2 keeps the alpha at two hex
		// digits.
		while (colorFloat < 1) {
			colorFloat += Time.deltaTime / fade;
			int colorInt = (int)(Mathf.Lerp(1, 0, colorFloat) * 255);
			string fullString = null;

			for (int i = 0; i < characters.Length; i++) {
				if (i == visibleChar)
					fullString += "<color=\"#" + colorMap[type] + string.Format("{0:X2}", colorInt) + "\">" + characters[i] + "</color>";
				else
					fullString += "<color=\"#FFFFFF00\">" + characters[i] + "</color>";
			}

			fadeTextElements[visibleChar].text = fullString;

			yield return null;
		}

		// Cleared before returning to the pool so a reused element starts blank.
		fadeTextElements[visibleChar].text = string.Empty;
		ObjectPool.Despawn(fadeTextElements[visibleChar].gameObject);
	}

	IEnumerator LoadTexts() {
		textMap = new Dictionary<int, Dictionary<CubeType, List<string>>>();
		typeOrderMap = new Dictionary<int, List<CubeType>>();

		ResourceRequest req = Resources.LoadAsync<TextAsset>("StoryData/StoryTexts");
		// Yields one frame at a time until the asynchronous load is done.
		while (!req.isDone)
			yield return 0;
		//finish and load the texts
		TextAsset xml = req.asset as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml.text);

		// The 18th level entry is keyed 99 and later ones 100, 101 and so on; key 17 is never
		// used.
		int index = 0;
		XmlNode node = null;
		// Index 1 assumes one node, such as the XML declaration, precedes the root. Each root
		// child is one level, and each of its children is one text named after a CubeType, with
		// the text in its first attribute.
		XmlNode parentNode = doc.ChildNodes[1].ChildNodes[0];
		while (parentNode != null) {

			//special case for not level 17
			if (index == 17)
				index = 99;

			//get the color order
			typeOrderMap.Add(index, new List<CubeType>());
			textMap.Add(index, new Dictionary<CubeType, List<string>>());
			//loop through and take in the color entries
			node = parentNode.FirstChild;
			while (node != null) {

				// Enum.Parse throws on a node name that is not a CubeType. Repeated names stay as
				// separate order entries and texts, kept in document order.
				typeOrderMap[index].Add((CubeType)System.Enum.Parse(typeof(CubeType), node.Name));

				//check if we have this key already
				if (textMap[index].ContainsKey((CubeType)System.Enum.Parse(typeof(CubeType), node.Name))) {
					textMap[index][(CubeType)System.Enum.Parse(typeof(CubeType), node.Name)].Add(node.Attributes[0].Value);
				} else {
					textMap[index].Add((CubeType)System.Enum.Parse(typeof(CubeType), node.Name), new List<string>());
					textMap[index][(CubeType)System.Enum.Parse(typeof(CubeType), node.Name)].Add(node.Attributes[0].Value);
				}

				node = node.NextSibling;
			}

			//setup for next
			index++;
			parentNode = parentNode.NextSibling;
			// Loads one level per frame.
			yield return null;
		}
	}
}
