/*
 * Drives the gameplay page of the settings menu: two toggles (auto swap and invert rotation) and a
 * reset-progress entry guarded by a yes/no confirmation. MenuControl's shared up/down and Return
 * events are routed here when the settings stage is Gameplay, and arrive from the settings title
 * when its first entry is selected. The handlers only change small 0/1 status fields and
 * gameplayIndex, while Update eases colours and the confirmation panel towards whatever those
 * fields select. Toggling writes the new value to the live component and to SettingsLoader's
 * settings object, and LoadGameplaySettings pushes saved values the other way.
 */
using UnityEngine.UI;
using UnityEngine;

public class GameplaySettings : MonoBehaviour
{
    public static GameplaySettings Instance { get; protected set; }

    private int gameplayIndex = 0;
    /// <summary>
    /// Indexed by resetConfirmStatus: entry 0 is used while no reset confirmation is pending, entry
    /// 1 while it is open.
    /// </summary>
    private Vector3[] confirmPanelPositions;

    [SerializeField]
    private Image autoSwapImage = null, invertRotationImage = null, resetProgressImage = null;

    [SerializeField]
    private Image resetYesImage = null, resetNoImage = null;

    [SerializeField]
    private RectTransform resetConfirmPanel = null;

    [SerializeField]
    private Text resetProgressText = null;

    [SerializeField]
    private Toggle autoSwapToggle = null, invertRotationToggle = null;

    /// <summary>
    /// Every status is 0 or 1 and indexes MenuControl.backgroundColors (or confirmPanelPositions);
    /// at most one of the three row statuses is 1 while the page is active.
    /// </summary>
    private int autoSwapStatus = 0, invertRotationStatus = 0, resetProgressStatus = 0, resetConfirmStatus = 0, yesStatus = 0, noStatus = 0;

    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- GameplaySettings -- You cannot have two of these");
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        confirmPanelPositions = new Vector3[2];
        confirmPanelPositions[0] = new Vector3(0f, 100f, 0f);
        confirmPanelPositions[1] = new Vector3(0f, 0f, 0f);

        MenuControl.Instance.RegisterOnIndexChanged(OnIndexChanged);
        MenuControl.Instance.RegisterOnReturnPressed(OnReturnPressed);
    }

    void Update()
    {
        // Easing runs on every menu stage except the title, so highlights also settle back after
        // leaving this page.
        if (MenuControl.Instance.menuStage == MenuStage.Title)
            return;

        autoSwapImage.color = Color.Lerp(autoSwapImage.color, MenuControl.Instance.backgroundColors[autoSwapStatus], 8f * Time.deltaTime);
        invertRotationImage.color = Color.Lerp(invertRotationImage.color, MenuControl.Instance.backgroundColors[invertRotationStatus], 8f * Time.deltaTime);
        resetProgressImage.color = Color.Lerp(resetProgressImage.color, MenuControl.Instance.backgroundColors[resetProgressStatus], 8f * Time.deltaTime);
        // The confirmation panel slides between its two positions with the same easing rate as the
        // colours, 8f * Time.deltaTime per frame.
        resetConfirmPanel.localPosition = Vector3.Lerp(resetConfirmPanel.localPosition, confirmPanelPositions[resetConfirmStatus], 8f * Time.deltaTime);
        resetYesImage.color = Color.Lerp(resetYesImage.color, MenuControl.Instance.backgroundColors[yesStatus], 8f * Time.deltaTime);
        resetNoImage.color = Color.Lerp(resetNoImage.color, MenuControl.Instance.backgroundColors[noStatus], 8f * Time.deltaTime);

    }

    private void OnIndexChanged(bool up)
    {
        if (MenuControl.Instance.menuStage == MenuStage.Settings && MenuControl.Instance.settingsStage == SettingsStage.Title)
        {
            // Only the first title entry leads down into this page; entering highlights the auto
            // swap row and clears the title highlight.
            if (SettingsControl.Instance.titleIndex == 0)
            {
                if (!up)
                {
                    MenuControl.Instance.CallNavigation(false);
                    MenuControl.Instance.settingsStage = SettingsStage.Gameplay;

                    autoSwapStatus = 1;
                    invertRotationStatus = 0;
                    resetProgressStatus = 0;
                    resetConfirmStatus = 0;
                    noStatus = 0;
                    yesStatus = 0;
                    SettingsControl.Instance.titleImageStatus = 0;
                }
            }
            // Returning here matters: settingsStage has just become Gameplay, and falling through
            // would let the same down press move straight on to the second row.
            return;
        }


        if (MenuControl.Instance.settingsStage == SettingsStage.Gameplay)
        {
            if (up)
            {
                MenuControl.Instance.CallNavigation(false);

                // With the confirmation open, up first moves the highlight from No to Yes; a
                // further up while Yes is highlighted closes the confirmation and restores the
                // normal label.
                if (resetConfirmStatus == 1)
                {
                    if (yesStatus == 0)
                    {
                        yesStatus = 1;
                        noStatus = 0;
                    }
                    else
                    {
                        resetProgressText.fontSize = 32;
                        resetProgressText.text = " Reset Progress";
                        yesStatus = 0;
                        resetConfirmStatus = 0;
                    }

                    return;
                }

                // Up from row 0 leaves the page, clearing every highlight here and setting
                // titleImageStatus to 1 so the title entry shows as selected again.
                if (gameplayIndex > 0)
                {
                    gameplayIndex -= 1;
                }
                else
                {
                    MenuControl.Instance.settingsStage = SettingsStage.Title;
                    autoSwapStatus = 0;
                    invertRotationStatus = 0;
                    resetProgressStatus = 0;
                    resetConfirmStatus = 0;
                    noStatus = 0;
                    yesStatus = 0;
                    SettingsControl.Instance.titleImageStatus = 1;

                    return;
                }
            }
            else
            {
                if (resetConfirmStatus == 1)
                {
                    // Down with the confirmation open only selects No, and never reaches the row
                    // logic below while it stays open.
                    if (noStatus == 0)
                    {
                        MenuControl.Instance.CallNavigation(false);
                        yesStatus = 0;
                        noStatus = 1;
                    }
                    return;
                }

                // Down on the last row neither moves nor calls CallNavigation, and the switch
                // below simply reapplies row 2's highlight.
                if (gameplayIndex < 2)
                {
                    MenuControl.Instance.CallNavigation(false);
                    gameplayIndex += 1;
                }
            }

            // Maps the row to highlights, e.g. gameplayIndex 2 and up gives 1, so only
            // invertRotationStatus becomes 1.
            switch (gameplayIndex)
            {
                case 0:
                    autoSwapStatus = 1;
                    invertRotationStatus = 0;
                    resetProgressStatus = 0;
                    break;
                case 1:
                    autoSwapStatus = 0;
                    invertRotationStatus = 1;
                    resetProgressStatus = 0;
                    break;
                case 2:
                    autoSwapStatus = 0;
                    invertRotationStatus = 0;
                    resetProgressStatus = 1;
                    break;
                default:
                    break;
            }
        }
    }

    private void OnReturnPressed(MenuStage menuStage)
    {
        if (menuStage == MenuStage.Settings && MenuControl.Instance.settingsStage == SettingsStage.Gameplay)
        {
            MenuControl.Instance.CallNavigation(false);

            switch (gameplayIndex)
            {
                case 0:
                    // The chained assignment flips the toggle and copies the same value into
                    // CubeActivation before it is stored in the settings object.
                    autoSwapToggle.isOn = CubeActivation.Instance.autoSwap = !autoSwapToggle.isOn;
                    SettingsLoader.Instance.settings.AutoSwap = autoSwapToggle.isOn;
                    break;
                case 1:
                    invertRotationToggle.isOn = CameraController.Instance.invertRotation = !invertRotationToggle.isOn;
                    SettingsLoader.Instance.settings.InvertRotation = invertRotationToggle.isOn;                    
                    break;
                case 2:
                    // The first Return opens the confirmation with No highlighted, so pressing
                    // Return again without moving cancels rather than resetting.
                    if (resetConfirmStatus == 0)
                    {
                        resetProgressText.fontSize = 16;
                        resetProgressText.text = " Are you sure? This will delete your progress \n and reset all defaults.";
                        resetConfirmStatus = 1;
                        noStatus = 1;
                    }
                    else
                    {
                        // Only a confirmed Yes calls ResetProgress; otherwise the prompt collapses
                        // back to the plain label and clears both choices.
                        if (yesStatus == 1)
                        {
                            SettingsLoader.Instance.ResetProgress();
                        }
                        else
                        {
                            resetProgressText.fontSize = 32;
                            resetProgressText.text = " Reset Progress";
                            resetConfirmStatus = 0;
                            noStatus = 0;
                            yesStatus = 0;
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Applies saved values to both the toggles and the live components, without writing anything
    /// back to the settings object.
    /// </summary>
    public void LoadGameplaySettings(Settings settings)
    {
        autoSwapToggle.isOn = CubeActivation.Instance.autoSwap = settings.AutoSwap;
        invertRotationToggle.isOn = CameraController.Instance.invertRotation = settings.InvertRotation;
    }

    /// <summary>
    /// Returns the page to its first row with nothing highlighted and sets the three row colours
    /// directly instead of easing them.
    /// </summary>
    public void Reset()
    {
        resetProgressText.fontSize = 32;
        resetProgressText.text = " Reset Progress";
        gameplayIndex = 0;
        autoSwapStatus = 0;
        invertRotationStatus = 0;
        resetProgressStatus = 0;
        resetConfirmStatus = 0;
        noStatus = 0;
        yesStatus = 0;

        autoSwapImage.color = MenuControl.Instance.backgroundColors[autoSwapStatus];
        invertRotationImage.color = MenuControl.Instance.backgroundColors[invertRotationStatus];
        resetProgressImage.color = MenuControl.Instance.backgroundColors[resetProgressStatus];
    }
}
