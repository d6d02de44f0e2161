/*
 * Highlights one of three prompt rows by fading each row's image toward
 * MenuControl.backgroundColors[status], where status 1 marks the selected row and 0 the others. Up
 * and down index events move promptIndex within 0–2 while the stage is Prompt. MenuControl reads
 * that index when Return is pressed. Opening Settings or Exit dims all rows, and returning to
 * Prompt restores the highlight. Reset snaps everything back to the first row.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class Prompt : MonoBehaviour {

  /// <summary>
  /// Taken by the first instance to be enabled; a second logs an error and is not used.
  /// </summary>
  public static Prompt Instance { get; protected set; }

  /// <summary>
  /// Read by MenuControl.CheckReturn; OnIndexChanged keeps it between 0 and 2.
  /// </summary>
  public int promptIndex { get; set; }
  [SerializeField]
  Color[] backgroundColors;
  [SerializeField]
  Image keepPlayingImage;
  [SerializeField]
  Image settingsImage;
  [SerializeField]
  Image exitImage;

  /// <summary>
  /// keepPlayingStatus starts at 1, so the first row is lit and matches promptIndex 0.
  /// </summary>
  int keepPlayingStatus = 1, settingsStatus, exitStatus;

  void OnEnable()
    {
    if (Instance != null)
      {
      Debug.LogError("-- Prompt -- You cannot have two of these");
      return;
      }
    Instance = this;
    }

  void Start()
    {
    MenuControl.Instance.RegisterOnIndexChanged(OnIndexChanged);
    MenuControl.Instance.RegisterOnMenuStageChanged(OnMenuStageChanged);
    }

  void Update()
    {
    // Colours are read from MenuControl every frame, so SetMenuColors' recolour of entry 1 fades
    // in here.
    keepPlayingImage.color = Color.Lerp(keepPlayingImage.color, MenuControl.Instance.backgroundColors[keepPlayingStatus], 8f * Time.deltaTime);
    settingsImage.color = Color.Lerp(settingsImage.color, MenuControl.Instance.backgroundColors[settingsStatus], 8f * Time.deltaTime);
    exitImage.color = Color.Lerp(exitImage.color, MenuControl.Instance.backgroundColors[exitStatus], 8f * Time.deltaTime);
    }

  void OnIndexChanged(bool up)
  {
    // Arrow input while Settings or Exit is open leaves the selection alone.
    if (MenuControl.Instance.menuStage == MenuStage.Prompt)
    {
      if (up)
      {
        // Clamped, with no wrap: up at 0 or down at 2 changes nothing and raises no navigation
        // event.
        if (promptIndex > 0)
        {
          // Navigation is raised with slide false, before the index moves.
          MenuControl.Instance.CallNavigation(false);
          promptIndex--;
        }
      }
      else
      {
        if (promptIndex < 2)
        {
          MenuControl.Instance.CallNavigation(false);
          promptIndex++;
        }
      }


      // Statuses are rebuilt from the index even when it did not move.
      switch (promptIndex)
      {
        case (0):
          keepPlayingStatus = 1;
          settingsStatus = 0;
          exitStatus = 0;
          break;
        case (1):
          keepPlayingStatus = 0;
          settingsStatus = 1;
          exitStatus = 0;
          break;
        case (2):
          keepPlayingStatus = 0;
          settingsStatus = 0;
          exitStatus = 1;
          break;
      }

    }
  }

  void OnMenuStageChanged(MenuStage menuStage)
  {
    switch (menuStage)
    {
        case MenuStage.Prompt:
            // Only indices 1 and 2 have cases; at index 0 the statuses keep their current values.
            switch (promptIndex)
            {
                case (1):
                    keepPlayingStatus = 0;
                    settingsStatus = 1;
                    exitStatus = 0;
                    break;
                case (2):
                    keepPlayingStatus = 0;
                    settingsStatus = 0;
                    exitStatus = 1;
                    break;
            }
            break;

        case MenuStage.Settings:
            // Settings and Exit dim all three rows.
            keepPlayingStatus = 0;
            settingsStatus = 0;
            exitStatus = 0;
            break;

        case MenuStage.Exit:
            keepPlayingStatus = 0;
            settingsStatus = 0;
            exitStatus = 0;
            break;
    }
  }

  public void Reset()
  {
    // Colours are assigned directly instead of eased, so the menu reopens already showing the
    // first row.
    promptIndex = 0;
    keepPlayingStatus = 1;
    settingsStatus = 0;
    exitStatus = 0;
    keepPlayingImage.color = MenuControl.Instance.backgroundColors[keepPlayingStatus];
    settingsImage.color = MenuControl.Instance.backgroundColors[settingsStatus];
    exitImage.color = MenuControl.Instance.backgroundColors[exitStatus];
  }
}
