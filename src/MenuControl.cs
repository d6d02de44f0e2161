/*
 * Holds the menu's stage and settings sub-stage and turns keyboard input into events for the other
 * menu components. Escape is read in every stage and moves between Off, Prompt, Settings and Exit.
 * Arrows and Return are read only when the stage is not None. Up and down raise the index event,
 * left and right raise the value event, and both repeat at most every 0.2 s. Return in Prompt
 * picks the next stage from Prompt.Instance.promptIndex, and in any other stage it is passed on as
 * a return event. Subscribers attach through the Register methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

  public enum MenuStage { None, Off, Prompt, Settings, Exit, Title, Dialog };
  public enum SettingsStage { Title, Sub, Gameplay, Graphics };

  public class MenuControl : MonoBehaviour
  {

    /// <summary>
    /// Taken by the first instance to be enabled; later instances log an error and leave it
    /// pointing at the first.
    /// </summary>
    public static MenuControl Instance { get; protected set; }

    public MenuStage menuStage;
    public SettingsStage settingsStage;
    /// <summary>
    /// Multicast delegates filled by the Register methods; each += adds another subscriber, so
    /// registering the same handler twice calls it twice.
    /// </summary>
    System.Action<MenuStage> OnMenuStageChanged;
    System.Action<SettingsStage> OnSettingsStageChanged;
    System.Action<bool> OnIndexChanged;
    System.Action<bool> OnValueChanged;
    System.Action<MenuStage> OnReturnPressed;
    System.Action<bool> OnNavigation;
    /// <summary>
    /// True for 0.2 s after an arrow is handled, so a held key fires at most five events a second.
    /// </summary>
    bool arrowDelay;
    /// <summary>
    /// Prompt and SettingsControl index these with 0 or 1, so at least two entries are needed;
    /// SetMenuColors overwrites entry 1.
    /// </summary>
    public Color[] backgroundColors;
    public Color[] cubeColors;
    [SerializeField]
    Image[] allImages;

    void OnEnable()
    {
      if (Instance != null)
      {
        Debug.LogError("-- SettingsControl -- You cannot have two of these");
        return;
      }
      Instance = this;
    }

  void Update()
  {
    CheckEscape();
    // Escape is checked before this guard. In None no switch case matches, yet the stage event is
    // still raised with None.
    if (menuStage == MenuStage.None)
      return;
     CheckArrows();
     CheckReturn();
  }

  void CheckEscape()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      switch (menuStage)
      {
        case MenuStage.Off:
          // Recolouring happens before subscribers hear of the new Prompt stage.
          menuStage = MenuStage.Prompt;
          SetMenuColors();
          break;
        case MenuStage.Prompt:
          menuStage = MenuStage.Off;
          break;
        case MenuStage.Settings:
          menuStage = MenuStage.Prompt;
          break;
        case MenuStage.Exit:
          menuStage = MenuStage.Prompt;
          break;
      }

      if (OnMenuStageChanged != null)
      {
        // Here the navigation event fires before the stage event.
        CallNavigation(true);
        OnMenuStageChanged(menuStage);
      }
    }
  }

  void CheckArrows()
  {
    // Because of this guard, only one delay coroutine runs at a time.
    if (arrowDelay)
      return;

    // Else-if chain: one arrow per check, with left beating up, up beating right and right beating
    // down when several are held. True means left for value events and up for index events.
    if (Input.GetKey(KeyCode.LeftArrow))
    {
      StartCoroutine(ArrowCheckDelay());
      OnValueChanged(true);
    }
    else if (Input.GetKey(KeyCode.UpArrow))
    {
      StartCoroutine(ArrowCheckDelay());
      OnIndexChanged(true);
    }
    else if (Input.GetKey(KeyCode.RightArrow))
    {
      StartCoroutine(ArrowCheckDelay());
      OnValueChanged(false);
    }
    else if (Input.GetKey(KeyCode.DownArrow))
    {
      StartCoroutine(ArrowCheckDelay());
      OnIndexChanged(false);
    }
  }

  IEnumerator ArrowCheckDelay()
  {
    arrowDelay = true;
    yield return new WaitForSeconds(0.2f);
    arrowDelay = false;
  }

  void CheckReturn()
  {
    if (Input.GetKeyDown(KeyCode.Return))
    {
      if (menuStage == MenuStage.Prompt)
      {
        // Row 0 closes the menu, 1 opens Settings and 2 opens Exit. Here the stage event fires
        // before navigation, the reverse of CheckEscape.
        switch (Prompt.Instance.promptIndex)
        {
          case (0):
            menuStage = MenuStage.Off;
            OnMenuStageChanged(menuStage);
            CallNavigation(true);
            break;
          case (1):
            menuStage = MenuStage.Settings;
            OnMenuStageChanged(menuStage);
            CallNavigation(true);
            break;
          case (2):
            menuStage = MenuStage.Exit;
            OnMenuStageChanged(menuStage);
            CallNavigation(true);
            break;
        }
      }
      else
        OnReturnPressed(menuStage);
    }
  }

  public void AbortExit()
  {
    // Returns to Prompt without raising a navigation event.
    menuStage = MenuStage.Prompt;
    OnMenuStageChanged(menuStage);
  }

  void SetMenuColors()
  {
    // The cube type picks one of six cubeColors, for example Green takes cubeColors[2]; other
    // types leave entry 1 unchanged.
    switch (CubeController.Instance.CurrentCube.CubeType)
    {
      case (CubeType.White):
        backgroundColors[1] = cubeColors[0];
        break;
      case (CubeType.Blue):
        backgroundColors[1] = cubeColors[1];
        break;
      case (CubeType.Green):
        backgroundColors[1] = cubeColors[2];
        break;
      case (CubeType.Yellow):
        backgroundColors[1] = cubeColors[3];
        break;
      case (CubeType.Pink):
        backgroundColors[1] = cubeColors[4];
        break;
      case (CubeType.Red):
        backgroundColors[1] = cubeColors[5];
        break;
    }

    // Every image gets the same colour at once, with no fade.
    for (int i = 0; i < allImages.Length; i++)
    {
      allImages[i].color = backgroundColors[1];
    }
  }

  public void CallNavigation(bool slide)
  {
    // Raising with no subscribers does nothing.
    if (OnNavigation != null)
      OnNavigation(slide);
  }

  public void RegisterOnMenuStageChanged(System.Action<MenuStage> callback)
  {
    OnMenuStageChanged += callback;
  }

  public void RegisterOnSettingsStageChanged(System.Action<SettingsStage> callback)
  {
    OnSettingsStageChanged += callback;
  }

  public void RegisterOnIndexChanged(System.Action<bool> callback)
  {
    OnIndexChanged += callback;
  }

  public void RegisterOnValueChanged(System.Action<bool> callback)
  {
    OnValueChanged += callback;
  }

  public void RegisterOnReturnPressed(System.Action<MenuStage> callback)
  {
    OnReturnPressed += callback;
  }

  public void RegisterOnNavigation(System.Action<bool> callback)
  {
    OnNavigation += callback;
  }

  public void UnregisterOnNavigation(System.Action<bool> callback)
  {
    OnNavigation -= callback;
  }
}
