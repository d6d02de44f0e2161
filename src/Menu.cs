/*
 * Slides three menu panels and scales a separating bar toward targets picked by the current menu
 * stage. OnEnable fills fixed tables of target positions and scales. Start subscribes to
 * MenuControl's stage-changed event, and that handler only sets the status indices into those
 * tables. Update eases every element toward its indexed target each frame, so a stage change shows
 * up as an animation rather than a jump.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


public class Menu : MonoBehaviour {

  [SerializeField]
  private RectTransform seperatingBar;
  [SerializeField]
  private RectTransform promptPanel;
  [SerializeField]
  private RectTransform settingsPanel;
  [SerializeField]
  private RectTransform exitPanel;

  /// <summary>
  /// Each status field indexes the matching table, so it must stay within that table's length: 0–2
  /// for the bar and 0–1 for each panel.
  /// </summary>
  Vector3[] seperatingBarScales;
  Vector3[] promptPanelPositions;
  Vector3[] settingsPanelPositions;
  Vector3[] exitPanelPositions;
  int seperatingBarStatus;
  int promptPanelStatus;
  int settingsPanelStatus;
  int exitPanelStatus;

  private void OnEnable()
  {
    seperatingBarScales = new Vector3[3];
    promptPanelPositions = new Vector3[2];
    settingsPanelPositions = new Vector3[2];
    exitPanelPositions = new Vector3[2];

    // Only the bar's y scale changes: 0 hides it, 0.3 shows a short bar and 1 shows it at full
    // height.
    seperatingBarScales[0] = new Vector3(1f, 0f, 1f);
    seperatingBarScales[1] = new Vector3(1f, 0.3f, 1f);
    seperatingBarScales[2] = new Vector3(1f, 1f, 1f);
    // For each panel, index 0 is the rest position and index 1 the position used while its stage
    // is active; only x differs.
    promptPanelPositions[0] = new Vector3(400f, 0f, 0f);
    promptPanelPositions[1] = new Vector3(47f, 0f, 0f);
    settingsPanelPositions[0] = new Vector3(-445f, 0f, 0f);
    settingsPanelPositions[1] = new Vector3(15f, 0f, 0f);
    exitPanelPositions[0] = new Vector3(-385f, 0f, 0f);
    exitPanelPositions[1] = new Vector3(-45f, 0f, 0f);
  }

  void Start()
    {
    // Needs MenuControl.Instance to be set already; MenuControl assigns it in OnEnable.
    MenuControl.Instance.RegisterOnMenuStageChanged(OnMenuStageChanged);
    }

  void Update()
  {
    // Lerp with t = 8·deltaTime closes a fixed share of the remaining gap each frame: at 60 fps t
    // ≈ 0.133, so about 13% per frame, easing out without landing exactly on the target.
    seperatingBar.localScale = Vector3.Lerp(seperatingBar.localScale, seperatingBarScales[seperatingBarStatus], 8f * Time.deltaTime);
    promptPanel.localPosition = Vector3.Lerp(promptPanel.localPosition, promptPanelPositions[promptPanelStatus], 8f * Time.deltaTime);
    settingsPanel.localPosition = Vector3.Lerp(settingsPanel.localPosition, settingsPanelPositions[settingsPanelStatus], 8f * Time.deltaTime);
    exitPanel.localPosition = Vector3.Lerp(exitPanel.localPosition, exitPanelPositions[exitPanelStatus], 8f * Time.deltaTime);
  }

  void OnMenuStageChanged(MenuStage menuStage)
  {
    switch (menuStage)
    {
      case MenuStage.Off:
        // Off leaves the settings and exit statuses as they were.
        promptPanelStatus = 0;
        seperatingBarStatus = 0;
        break;

      case MenuStage.Prompt:
        promptPanelStatus = 1;
        seperatingBarStatus = 1;
        settingsPanelStatus = 0;
        exitPanelStatus = 0;
        break;

      case MenuStage.Settings:
        promptPanelStatus = 1;
        // Settings uses the full-height bar (index 2) and leaves the exit status unchanged.
        seperatingBarStatus = 2;
        settingsPanelStatus = 1;
        break;

      case MenuStage.Exit:
        promptPanelStatus = 1;
        seperatingBarStatus = 1;
        exitPanelStatus = 1;
        break;
    }
  }
}
