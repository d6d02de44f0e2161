using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

  /// <summary>
  /// Singleton that owns Settings, reads and writes gamesettings.json under persistentDataPath, and
  /// pushes the values to the settings screens.
  /// </summary>
  public class SettingsLoader : MonoBehaviour
  {
    public static SettingsLoader Instance { get; protected set; }
    public Settings settings;
    public Resolution[] resolutions;

    void OnEnable ()
      {
      if (Instance != null)
        {
        Debug.LogError ("-- SettingsLoader -- You cannot have two of these");
        return;
        }
      Instance = this;

      // Created here so a Settings object exists before Start picks load or defaults. LoadSettings
      // replaces it.
      settings = new Settings ();
      }

    void Start ()
      {
      Cursor.visible = false;
      GameObject.Find ("Tutorial").GetComponent<Introduction>().StartTutorial();
      // SaveSettings is registered as a stage listener and acts only on Off.
      MenuControl.Instance.RegisterOnMenuStageChanged (SaveSettings);
            // add all resolutions to the graphicsettings
      resolutions = Screen.resolutions;
      // The strings are added in the same order as resolutions, so a stored Resolution index
      // points to the same entry in both.
      GraphicsSettings.Instance.resolutions = new List<string>();

      foreach (var item in resolutions)
      {
        GraphicsSettings.Instance.resolutions.Add(item.ToString());
      }

      // save file exists
      if (File.Exists (Application.persistentDataPath + "/gamesettings.json"))
        LoadSettings ();
      else
        LoadDefaults ();// no save file exists, load defauts
      }

    void OnApplicationQuit()
    {
      // Stored as DateTime.ToBinary text.
      Prefs.SetString("QuitTime", System.DateTime.Now.ToBinary() + "");
      CloudXML.SaveFile();
    }

    void LoadSettings ()
      {
      // load the struct from the JSON in the file
      settings = JsonUtility.FromJson<Settings> (File.ReadAllText (Application.persistentDataPath + "/gamesettings.json"));

      // Forces easy mode on once per prefs store. After ResetProgress deletes the prefs, the next
      // load forces it on again.
      if (Prefs.GetInt("SetEasyMode") != 1)
      {
        Prefs.SetInt("SetEasyMode", 1);
        settings.EasyMode = true;
      }

            // load all the values to each screen
            GameplaySettings.Instance.LoadGameplaySettings (settings);
      AudioSettings.Instance.LoadAudioSettings (settings);
      GraphicsSettings.Instance.LoadGraphicsSettings (settings);
      }

    public void SaveSettings (MenuStage menuStage)
    {
      // Runs on every close of the menu. It writes the file and then resets every menu component
      // so the next opening starts fresh.
      if (menuStage == MenuStage.Off)
      {
        // write the settings to the save file
        string json = JsonUtility.ToJson(settings, true);
        File.WriteAllText(Application.persistentDataPath + "/gamesettings.json", json);

        // set the settings stage so next time the user opens the pause/settings menu
        // it will jump to the title select thingy in the first index
        MenuControl.Instance.settingsStage = SettingsStage.Title;

        // set all the default values for the menu
        Prompt.Instance.Reset();
        ExitPrompt.Instance.Reset();
        SettingsControl.Instance.Reset();
        GameplaySettings.Instance.Reset();
        AudioSettings.Instance.Reset();
        GraphicsSettings.Instance.Reset();
        ControlsSettings.Instance.Reset();
      }
    }

    void LoadDefaults()
    {
      // easy on, autoswap and invert rotation off
      settings.EasyMode = true;
      settings.AutoSwap = false;
        settings.InvertRotation = false;

        // master volume at 0.6f, with 0.75f on effects and background sound
        settings.MasterVolume = 0.6f;
      settings.BackgroundVolume = 0.75f;
      settings.SoundEffectsVolume = 0.75f;

      // fullscreen is on, loop through the resolutions and match the screeen resolution
      settings.Fullscreen = true;
      // Picks the first entry matching the current width and height. With no match, Resolution
      // stays at its default of 0.
      for (int i = 0; i < resolutions.Length; i++)
      {
        if(resolutions[i].width == Screen.currentResolution.width)
        {
          if (resolutions[i].height == Screen.currentResolution.height)
          {
            settings.Resolution = i;
            break;
          }
        }
      }

      // 70 field of view
      settings.FOV = 70;

      // background and shadow quality 1, no antialiasing and vsync on
      settings.BackgroundQuality = 1;
      settings.AntiAliasing = 0;
      settings.Vsync = true;
      settings.ShadowQuality = 1;

      // load all the values
      GameplaySettings.Instance.LoadGameplaySettings(settings);
      AudioSettings.Instance.LoadAudioSettings(settings);
      GraphicsSettings.Instance.LoadGraphicsSettings(settings);
    }

    /// <summary>
    /// Resets the cloud data and local data.
    /// </summary>
    public void ResetProgress()
    {
      // Deletes all PlayerPrefs, then sets the zone back to 0 and saves to the cloud before
      // destroying the named objects and reloading scene 0.
      PlayerPrefs.DeleteAll();
      Prefs.SetInt("Current_Zone", 0);
      CloudXML.SaveFile();
      Time.timeScale = 0f;
      DestroyImmediate(GameObject.Find("Tile Pool"));
      DestroyImmediate(GameObject.Find("Tile_Normal"));
      DestroyImmediate(GameObject.Find("Controller"));
      DestroyImmediate(GameObject.Find("Audio Controller"));
      SceneManager.LoadScene(0);
    }
  }
