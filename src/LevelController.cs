/*
 * Builds the level when the object is enabled and serves the builder's save, load, test and exit
 * buttons. The static levelDataFile survives scene loads, so its value decides what the next
 * OnEnable builds. ClearLevel sets it to "null" and reloads the builder, which then creates a
 * fresh level; any other name is deserialized from XML. Levels are saved as XML either under
 * Resources, which CreateLevelFromSave reads back, or under StreamingAssets.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{

    #region properties
    public static LevelController Instance { get; protected set; }
    public Level Level { get; protected set; }

    /// <summary>
    /// Static, so these keep their values across SceneManager.LoadScene calls.
    /// </summary>
    static string levelName = "Level 0";
    static string levelDataFile = "LevelSave_4";
    #endregion
    MouseController_Builder mouseController;

    public TextAsset textAsset;

    [SerializeField] private Text levelNameText;
    [SerializeField] private GameObject levelSavePanel;
    [SerializeField] private GameObject levelLoadPanel;
    [SerializeField] private Dropdown levelDropdown;
    // Use this for initialization
    void OnEnable ()
    {
        levelName = "Level 0";
        CreateLevel();
    }

    public void ClearLevel()
    {
        // "null" is a marker string checked in CreateLevel, not a null reference.
        levelDataFile = "null";
        SceneManager.LoadScene("Builder Scene");
    }

    void Update()
    {
        // Level is set in OnEnable, so it is in place before the first Update.
        Level.Update(Time.deltaTime);
    }

    void CreateLevel()
    {
        // A second controller only logs an error and then replaces Instance.
        if (Instance != null)
        {
            Debug.LogError("Two level controllers created");
        }
        Instance = this;
        if(SceneManager.GetActiveScene().name == "Builder Scene")
        {
            // Entering the builder wipes all PlayerPrefs data.
            PlayerPrefs.DeleteAll();
            Cursor.visible = true;
            if (levelDataFile == "null")
            {
                // The file name is restored right away, so saves after a clear still go to a named
                // file.
                levelDataFile = "LevelSave_4";
                Level = new Level(400, 1000);
            }
            else
            {
                CreateLevelFromSave();
            }
            levelName = "Builder Scene";
            // Moves the camera rig to the return tile of the zone stored under "Current_Zone" and
            // points the camera straight down.
            GameObject.Find("Camera Parent").transform.position = ZoneController.Instance.returnTilePositions[Prefs.GetInt("Current_Zone")];
            Camera.main.transform.localPosition = Vector3.zero;
            Camera.main.transform.localEulerAngles = new Vector3(90, 0, 0);
        }
        else
        {
            CreateLevelFromSave();
        }
    }


        

    #region Utils
    public Tile GetTileAtWorldCoord(Vector3 coord)
    {
        // Example: (2.6, 0, -0.4) rounds to x 3, z 0 and is looked up, while a z of -0.6 rounds to
        // -1 and gives null; upper bounds are left to Level.GetTileAt.
        int x = Mathf.RoundToInt(coord.x);
        int z = Mathf.RoundToInt(coord.z);

        if (x >= 0 && z >= 0)
        {
            return Instance.Level.GetTileAt(x, z);
        }
        else
        {
            return null;
        }
    }
    #endregion


    public void SaveButtonPressed()
    {
        levelSavePanel.SetActive(true);
    }

    public void TestButtonPressed()
    {
        // The level is written to StreamingAssets only when that file is absent; then scene 1 in
        // the build order is loaded.
        if (!File.Exists(Application.streamingAssetsPath + "/LevelData/LevelSave_2"))
        {
            SaveToStreamingAssets();
        }
        Debug.Log("Load scene");
        SceneManager.LoadScene(1);
    }

    public void CancelButtonPressed()
    {
        levelSavePanel.SetActive(false);
        levelLoadPanel.SetActive(false);
    }
    public void ExitBuilderButtonPressed()
    {
        SceneManager.LoadScene(0);
    }


    void SaveToStreamingAssets()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Level));
        TextWriter writer = new StringWriter();
        // The level is serialized into a string first, so the file is written in a single call.
        serializer.Serialize(writer, Level);
        if (File.Exists(Application.streamingAssetsPath + "/LevelData/" + levelDataFile))
        {
            File.Delete(Application.streamingAssetsPath + "/LevelData/" + levelDataFile);
        }
        Debug.Log(levelDataFile);
        File.WriteAllText(Application.streamingAssetsPath + "/LevelData/" + levelDataFile, writer.ToString());
        Debug.Log("After write");
        writer.Close();
    }

    public void SaveLevel()
    {
        if (levelSavePanel != null)
        {
            levelSavePanel.SetActive(false);
        }
        XmlSerializer serializer = new XmlSerializer(typeof(Level));
        TextWriter writer = new StringWriter();
        serializer.Serialize(writer, Level);
        // Saved under Assets/Resources with an .xml extension, the location
        // Resources.Load("LevelData/" + name) reads in CreateLevelFromSave, where the extension is
        // left out.
        if (File.Exists(Application.dataPath + "/Resources/LevelData/" + levelDataFile + ".xml"))
        {
            File.Delete(Application.dataPath + "/Resources/LevelData/" + levelDataFile + ".xml");
        }
        File.WriteAllText(Application.dataPath + "/Resources/LevelData/" + levelDataFile + ".xml", writer.ToString());
        writer.Close();
    }

    public void LoadLevel()
    {
        levelLoadPanel.SetActive(false);
        // Reloading runs OnEnable again, which rebuilds the level from levelDataFile.
        SceneManager.LoadScene("Builder Scene");
    }

    public void SetLevelName(string _name)
    {
        // An empty name takes the text of the dropdown's selected option.
        if (_name == string.Empty)
        {
            levelName = levelDropdown.options[levelDropdown.value].text;
        }
        else
        {
            levelName = _name;
        }
    }

    #region LoadLevel
    void CreateLevelFromSave()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(Level));
        TextReader reader = null;
        // LevelSave_5 is read from StreamingAssets, where SaveToStreamingAssets writes without an
        // extension, and it also sets the tutorial index to 18 in Prefs; every other name comes
        // from Resources.
        if(levelDataFile == "LevelSave_5")
        {
            Prefs.SetInt("TutorialIndex", 18);
            string xmltext = File.ReadAllText(Application.streamingAssetsPath + "/LevelData/" + levelDataFile);
            reader = new StringReader(xmltext);
        }
        else
        {
            TextAsset xmltext = (TextAsset)Resources.Load("LevelData/" + levelDataFile);
            reader = new StringReader(xmltext.text);
        }
        Level = (Level)serializer.Deserialize(reader);
        reader.Close();
    }
    #endregion
}
