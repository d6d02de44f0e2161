/*
 * Shows hint text for the controlled cube's zone when InputController reports a hint request. It
 * slides a panel in and grows a bar, then hides both after ten seconds or when Return is pressed.
 * Hints come from an XML resource as one list per zone, and the last list is the one
 * AddGeneralToList appends to other zones. Each zone steps through its own hints in order. Once
 * its index reaches the final entry, requests switch to random picks, which avoid repeats until
 * every entry has been shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.UI;

public class HintsController : MonoBehaviour {
    /// <summary>
    /// Outer index matches the zone passed to OnHintRequested, numbered from 0 in document order.
    /// </summary>
    private List<List<string>> hintsTexts;
    /// <summary>
    /// Per zone, the index of the next hint to show in order.
    /// </summary>
    private Dictionary<int, int> hintMap;
    /// <summary>
    /// Per zone, which entries the random picker has shown; the keys exist only after
    /// AddGeneralToList has filled them.
    /// </summary>
    private List<Dictionary<int, bool>> hintUsedMap;
    
    /// <summary>
    /// Always 0 or 1, because it is used directly as the index into barScales and promptPositions.
    /// </summary>
    private int promptOut;

	[SerializeField] private Text promptText;

	[SerializeField] private RectTransform promptPanel;
    private Vector3[] promptPositions;

    [SerializeField] private GameObject returnText;

    [SerializeField] private RectTransform bar;
    private Vector3[] barScales;
    
	// Use this for initialization
	void Start () {
        FindObjectOfType<InputController>().RegisterHintRequested(OnHintRequested);
        LoadTexts();

		// Both arrays are indexed by promptOut: entry 0 is the hidden look (bar flattened on y,
		// panel 800 units to the left) and entry 1 is the shown look.
		barScales = new Vector3[2];
		barScales [0] = new Vector3 (1, 0, 1);
		barScales [1] = new Vector3 (1, 1, 1);

		promptPositions = new Vector3[2];
		promptPositions [0] = new Vector3 (-800, 0, 0);
		promptPositions [1] = new Vector3 (0, 0, 0);

	}
	
	// Update is called once per frame
	void Update () {
        if(promptOut == 1 && Input.GetKeyDown(KeyCode.Return))
        {
            promptOut = 0;
        }
        // Lerping by 8 * deltaTime closes a fixed fraction of the remaining gap each frame, so the
        // bar and panel ease toward the target and slow as they near it.
        bar.localScale = Vector3.Lerp(bar.localScale, barScales[promptOut], 8 * Time.deltaTime);
        promptPanel.localPosition = Vector3.Lerp(promptPanel.localPosition, promptPositions[promptOut], 8 * Time.deltaTime);
    }

    void OnHintRequested(int zone)
    {
        returnText.SetActive(true);
        // StopCoroutine with a string stops only coroutines started with the same string, so each
        // request restarts the ten-second countdown rather than letting an older timer hide the
        // new hint early.
        StopCoroutine("HintTimer");
        // Once the zone's index sits on its final entry, every later request takes the random
        // path, so that entry is reached only through GetRandomHint.
        if (hintMap[zone] == hintsTexts[zone].Count - 1)
        {
            promptText.text = GetRandomHint(zone);
            StartCoroutine("HintTimer");
            promptOut = 1;
            return;
        }
        promptText.text = hintsTexts[zone][hintMap[zone]];
        if (hintMap[zone] == hintsTexts[zone].Count - 1)
        {
            hintMap[zone] = 0;
        }
        else
        {
            hintMap[zone]++;
        }
        promptOut = 1;
        StartCoroutine("HintTimer");
    }

    IEnumerator HintTimer()
    {
        yield return new WaitForSeconds(10f);
        promptOut = 0;
    }

    void LoadTexts()
    {
        hintMap = new Dictionary<int, int>();
        hintsTexts = new List<List<string>>();
        hintUsedMap = new List<Dictionary<int, bool>>();
        TextAsset textAsset = (TextAsset)Resources.Load("HintsData/HintsTexts");
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(textAsset.text);
        // Skips the first top-level node and takes the second one's first child; it and each of
        // its siblings become one zone list.
        XmlNode subNode = xmlDoc.ChildNodes[1].ChildNodes[0];
        int listCount = 0;
        while(subNode != null)
        {
            hintMap.Add(listCount, 0);
            hintsTexts.Add(new List<string>());
            hintUsedMap.Add(new Dictionary<int, bool>());
            XmlNode hintNode = subNode.FirstChild;
            while (hintNode != null)
            {
                // Only the first attribute of each hint element is read, whatever its name.
                hintsTexts[listCount].Add(hintNode.Attributes[0].Value);
                hintNode = hintNode.NextSibling;
            }
            subNode = subNode.NextSibling;
            listCount++;
        }
    }
    void AddGeneralToList(int location)
    {
        // Finding the general list's first hint means the merge already happened, so only the
        // sequential index is reset and the Add calls below never meet duplicate keys; the general
        // list needs at least one entry.
        if (hintsTexts[location].Contains(hintsTexts[hintsTexts.Count - 1][0])) { hintMap[location] = 0; return;}
        for (int i = 0; i < hintsTexts[location].Count; i++)
        {
            hintUsedMap[location].Add(i, false);
        }
        int tempCount = hintsTexts[location].Count;
        // Example: a zone with 3 hints and a general list of 2 ends with 5 entries, keys 0–2
        // unused and 3–4 used, so the first random picks come from the zone's own hints.
        hintsTexts[location].AddRange(hintsTexts[hintsTexts.Count - 1]);
        for (int i = tempCount; i < hintsTexts[location].Count; i++)
        {
            hintUsedMap[location].Add(i, true);
        }
    }
    string GetRandomHint(int location)
    {
        Debug.Log("Random hint requested at: " + location);
        if (hintMap[location] == hintsTexts[location].Count - 1)
        {
            AddGeneralToList(location);
        }
        // When every entry is marked used, all are cleared and the cycle starts over.
        bool allUsed = true;
        for (int i = 0; i < hintsTexts[location].Count; i++)
        {
            if (!hintUsedMap[location][i])
            {
                allUsed = false;
                break;
            }
        }
        if (allUsed)
        {
            for (int i = 0; i < hintsTexts[location].Count; i++)
            {
                hintUsedMap[location][i] = false;
            }
        }
        // Starting at 0 returns entry 0 without drawing whenever it is unused; otherwise indexes
        // are drawn until an unused one turns up.
        int index = 0;
        while (hintUsedMap[location][index])
        {
            // With int arguments, Random.Range excludes its upper bound, so any entry can be
            // picked here.
            index = Random.Range(0, hintsTexts[location].Count);
        }
        hintUsedMap[location][index] = true;
        return hintsTexts[location][index];
    }
}
