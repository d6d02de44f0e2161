/*
 * Runs the settings title carousel. Four titles and their panels slide between left, centre and
 * right positions as left and right value events move titleIndex within 0–3. This happens only
 * while the settings sub-stage is Title. Each title shares one status index with its panel, so
 * Update eases both toward matching table entries. Start builds the tables and subscribes to
 * MenuControl. Reset snaps everything back to the first title with no animation, and the title
 * image fades toward backgroundColors[titleImageStatus].
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsControl : MonoBehaviour
{
  /// <summary>
  /// Selected title, 0–3. In OnValueChanged's cases, 0 centres the gameplay title, 1 audio, 2
  /// graphics and 3 controls.
  /// </summary>
  public int titleIndex;
  [SerializeField]
  RectTransform gameplayTitle;
  [SerializeField]
  RectTransform audioTitle;
  [SerializeField]
  RectTransform graphicsTitle;
  [SerializeField]
  RectTransform controlsTitle;
  [SerializeField]
  Image titleImage;
  [SerializeField]
  GameObject leftArrow;
  [SerializeField]
  GameObject rightArrow;
  [SerializeField]
  RectTransform gameplayPanel;
  [SerializeField]
  RectTransform audioPanel;
  [SerializeField]
  RectTransform graphicsPanel;
  [SerializeField]
  RectTransform controlsPanel;
  /// <summary>
  /// For audio and graphics, index 0 is right (x +300), 1 centre and 2 left (x −300). Gameplay has
  /// only left (0) and centre (1), and controls only right (0) and centre (1), because the first
  /// title never sits right of centre and the last never sits left.
  /// </summary>
  Vector3[] gameplayTitlePositions;
  Vector3[] audioTitlePositions;
  Vector3[] graphicsTitlePositions;
  Vector3[] controlsTitlePositions;
  Vector3[] gameplayPanelPositions;
  Vector3[] audioPanelPositions;
  Vector3[] graphicsPanelPositions;
  Vector3[] controlsPanelPositions;
  /// <summary>
  /// Each title status also indexes the matching panel table, so a title and its panel always move
  /// together; every status must stay within its table's length.
  /// </summary>
  int audioTitleStatus;
  int graphicsTitleStatus;
  int controlsTitleStatus;
  public int titleImageStatus = 1;
  int gameplayTitleStatus = 1;

  public static SettingsControl Instance { get; protected set; }
  /// <summary>
  /// Reads MenuControl.Instance on every access rather than caching it.
  /// </summary>
  MenuControl menuControl { get { return MenuControl.Instance; } }

  void OnEnable()
  {
    if (Instance != null)
    {
      Debug.LogError("-- SettingsControl -- You cannot have two of these");
      return;
    }
    Instance = this;
  }

  void Start()
  {
    // Built in Start, not OnEnable. Reset indexes these tables, so it needs Start to have run.
    gameplayTitlePositions = new Vector3[2];
    audioTitlePositions = new Vector3[3];
    graphicsTitlePositions = new Vector3[3];
    controlsTitlePositions = new Vector3[2];

    gameplayTitlePositions[0] = new Vector3(-300, 0f, 0f);
    gameplayTitlePositions[1] = new Vector3(0f, 0f, 0f);
    audioTitlePositions[0] = new Vector3(300, 0f, 0f);
    audioTitlePositions[1] = new Vector3(0f, 0f, 0f);
    audioTitlePositions[2] = new Vector3(-300, 0f, 0f);
    graphicsTitlePositions[0] = new Vector3(300, 0f, 0f);
    graphicsTitlePositions[1] = new Vector3(0f, 0f, 0f);
    graphicsTitlePositions[2] = new Vector3(-300, 0f, 0f);
    controlsTitlePositions[0] = new Vector3(300, 0f, 0f);
    controlsTitlePositions[1] = new Vector3(0f, 0f, 0f);

    gameplayPanelPositions = new Vector3[2];
    audioPanelPositions = new Vector3[3];
    graphicsPanelPositions = new Vector3[3];
    controlsPanelPositions = new Vector3[2];

    // Panels sit 420 units left or right of centre, and always 25 units lower, so they move only
    // horizontally.
    gameplayPanelPositions[0] = new Vector3(-420, -25f, 0f);
    gameplayPanelPositions[1] = new Vector3(0f, -25f, 0f);
    audioPanelPositions[0] = new Vector3(420, -25f, 0f);
    audioPanelPositions[1] = new Vector3(0f, -25f, 0f);
    audioPanelPositions[2] = new Vector3(-420, -25f, 0f);
    graphicsPanelPositions[0] = new Vector3(420, -25f, 0f);
    graphicsPanelPositions[1] = new Vector3(0f, -25f, 0f);
    graphicsPanelPositions[2] = new Vector3(-420, -25f, 0f);
    controlsPanelPositions[0] = new Vector3(420, -25f, 0f);
    controlsPanelPositions[1] = new Vector3(0f, -25f, 0f);

    // Only left and right value events are handled; up and down are not subscribed here.
    menuControl.RegisterOnValueChanged(OnValueChanged);
  }

  void Update()
  {
    // The title colour eases at 5·deltaTime, slower than the slides: at 60 fps about 8% of the gap
    // per frame against 13%.
    titleImage.color = Color.Lerp(titleImage.color, menuControl.backgroundColors[titleImageStatus], 5f * Time.deltaTime);
    gameplayTitle.localPosition = Vector3.Lerp(gameplayTitle.localPosition, gameplayTitlePositions[gameplayTitleStatus], 8f * Time.deltaTime);
    audioTitle.localPosition = Vector3.Lerp(audioTitle.localPosition, audioTitlePositions[audioTitleStatus], 8f * Time.deltaTime);
    graphicsTitle.localPosition = Vector3.Lerp(graphicsTitle.localPosition, graphicsTitlePositions[graphicsTitleStatus], 8f * Time.deltaTime);
    controlsTitle.localPosition = Vector3.Lerp(controlsTitle.localPosition, controlsTitlePositions[controlsTitleStatus], 8f * Time.deltaTime);
    // Panels use the title status fields, not fields of their own.
    gameplayPanel.localPosition = Vector3.Lerp(gameplayPanel.localPosition, gameplayPanelPositions[gameplayTitleStatus], 8f * Time.deltaTime);
    audioPanel.localPosition = Vector3.Lerp(audioPanel.localPosition, audioPanelPositions[audioTitleStatus], 8f * Time.deltaTime);
    graphicsPanel.localPosition = Vector3.Lerp(graphicsPanel.localPosition, graphicsPanelPositions[graphicsTitleStatus], 8f * Time.deltaTime);
    controlsPanel.localPosition = Vector3.Lerp(controlsPanel.localPosition, controlsPanelPositions[controlsTitleStatus], 8f * Time.deltaTime);
  }

  void OnValueChanged(bool left)
  {
    // In any other sub-stage left and right do not move the carousel.
    if (menuControl.settingsStage == SettingsStage.Title)
    {
      if (left)
      {
        // Clamped to 0–3 with no wrap. The navigation event, with slide true, fires only when the
        // index actually moves.
        if (titleIndex > 0)
        {
          MenuControl.Instance.CallNavigation(true);
          titleIndex--;
        }
      }
      else
      {
        if (titleIndex < 3)
        {
          MenuControl.Instance.CallNavigation(true);
          titleIndex++;
        }
      }

      // Example, index 2: gameplay 0 (left), audio 2 (left), graphics 1 (centre), controls 0
      // (right). Titles before the current one sit left and later ones sit right. The left arrow
      // hides at 0 and the right arrow at 3.
      switch (titleIndex)
      {
        case (0):
          leftArrow.SetActive(false);
          rightArrow.SetActive(true);
          gameplayTitleStatus = 1;
          audioTitleStatus = 0;
          graphicsTitleStatus = 0;
          controlsTitleStatus = 0;
          break;
        case (1):
          leftArrow.SetActive(true);
          rightArrow.SetActive(true);
          gameplayTitleStatus = 0;
          audioTitleStatus = 1;
          graphicsTitleStatus = 0;
          controlsTitleStatus = 0;
          break;
        case (2):
          leftArrow.SetActive(true);
          rightArrow.SetActive(true);
          gameplayTitleStatus = 0;
          audioTitleStatus = 2;
          graphicsTitleStatus = 1;
          controlsTitleStatus = 0;
          break;
        case (3):
          leftArrow.SetActive(true);
          rightArrow.SetActive(false);
          gameplayTitleStatus = 0;
          audioTitleStatus = 2;
          graphicsTitleStatus = 2;
          controlsTitleStatus = 1;
          break;
      }
    }
  }

  public void Reset()
  {
    // Positions and colour are assigned directly, so a reopened settings screen starts on the
    // first title without sliding.
    titleIndex = 0;
    leftArrow.SetActive(false);
    rightArrow.SetActive(true);
    titleImageStatus = 1;
    gameplayTitleStatus = 1;
    audioTitleStatus = 0;
    graphicsTitleStatus = 0;
    controlsTitleStatus = 0;
    titleImage.color = menuControl.backgroundColors[titleImageStatus];
    gameplayTitle.localPosition = gameplayTitlePositions[gameplayTitleStatus];
    audioTitle.localPosition = audioTitlePositions[audioTitleStatus];
    graphicsTitle.localPosition = graphicsTitlePositions[graphicsTitleStatus];
    controlsTitle.localPosition = controlsTitlePositions[controlsTitleStatus];
    gameplayPanel.localPosition = gameplayPanelPositions[gameplayTitleStatus];
    audioPanel.localPosition = audioPanelPositions[audioTitleStatus];
    graphicsPanel.localPosition = graphicsPanelPositions[graphicsTitleStatus];
    controlsPanel.localPosition = controlsPanelPositions[controlsTitleStatus];
  }
}
