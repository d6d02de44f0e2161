/*
 * Wraps SceneManager calls for loading, unloading and querying scenes. Instance is set on every
 * enable, so a later controller replaces an earlier one after logging an error.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour {

    public static SceneController Instance { get; protected set; }

    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("Two scene controllers created");
        }
        Instance = this;
    }

    public void TestButtonPressed()
    {
        // Saves and renames the level before the single-mode load replaces every open scene.
        LevelController.Instance.SaveLevel();
        LevelController.Instance.SetLevelName("Level Testing");
        LoadScene("Level Testing");
    }

    public int GetCurrentSceneIndex()
    {
        // Returns the active scene's position in the build settings list.
        return SceneManager.GetActiveScene().buildIndex;
    }

	public void LoadScene(string levelName)
    {
        SceneManager.LoadScene(levelName, LoadSceneMode.Single);
    }
    public void LoadSceneAdditive(string _name)
    {
        SceneManager.LoadScene(_name, LoadSceneMode.Additive);
    }
	public void UnloadScene(string _name)
    {
        SceneManager.UnloadScene(_name);
    }
    public void ExitBuilderScene()
    {
        SceneManager.LoadScene("Level 0");
    }
}
