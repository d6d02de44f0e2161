/*
 * Runs the graphics page of a settings menu. It tracks which of seven rows is highlighted
 * (fullscreen, resolution, field of view, background quality, anti-aliasing, vsync, shadows),
 * writes each changed value into SettingsLoader.Instance.settings and into the engine, and
 * animates the page. Start builds the target-position tables and subscribes OnIndexChanged,
 * OnValueChanged and OnReturnPressed to MenuControl. The handlers mostly just set small integer
 * status fields and option indices. Update then eases every row color, title panel, selector panel
 * and option panel toward the targets those fields pick. LoadGraphicsSettings pushes a saved
 * Settings object into the engine and the widgets, and Reset snaps the highlight back to rest
 * without animating.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphicsSettings : MonoBehaviour
{
    /// <summary>
    /// Highlighted row: 0 is fullscreen and 6 is shadow quality. OnIndexChanged keeps it within
    /// 0..6, and OnValueChanged and OnReturnPressed switch on it to decide which setting a key
    /// press affects.
    /// </summary>
    public int graphicsIndex;

    [SerializeField]
    private RectTransform fovPanel, bgQualityPanel, aaPanel, vsyncPanel, shadowQualityPanel;

    [SerializeField]
    private Image fullscreenImage, resolutionImage, fovImage, bgQualityImage, aaImage, vsyncImage, shadowQualityImage;

    [SerializeField]
    private RectTransform resolutionSelectorPanel, fovSelectorPanel, bgQualitySeletorPanel, aaSelectorPanel, vsyncSelectorPanel, shadowQualitySelectorPanel;

    [SerializeField]
    private Toggle fullscreenToggle;

    /// <summary>
    /// The two resolution panels take turns: one shows the current value at the centre while the
    /// other is filled with the next value and slid in. resolutionPanelUsed says which is which.
    /// </summary>
    [SerializeField]
    private RectTransform[] resolutionValuePanels;
    /// <summary>
    /// Parallel to resolutionValuePanels; entry i is the text shown on panel i.
    /// </summary>
    [SerializeField]
    private Text[] resolutionValueTexts;
    /// <summary>
    /// Index 0 is hidden when the first resolution is reached and index 1 when the last is reached.
    /// The same left/right layout is used for every *Arrows array below.
    /// </summary>
    [SerializeField]
    private GameObject[] resolutionArrows;

    /// <summary>
    /// Field-of-view slider, stepped by 1 per press and clamped to 35..90 in OnValueChanged.
    /// </summary>
    [SerializeField]
    private Slider fovSlider;
    [SerializeField]
    private Text fovText;

    /// <summary>
    /// One panel per background quality option (three, for indices 0..2). MoveBGQualityValues lays
    /// them out as a carousel around bgQualityIndex.
    /// </summary>
    [SerializeField]
    private RectTransform[] bgQualityValuePanels;
    [SerializeField]
    private GameObject[] bgQualityArrows;

    /// <summary>
    /// Four panels, one per anti-aliasing index 0..3.
    /// </summary>
    [SerializeField]
    private RectTransform[] aaValuePanels;
    [SerializeField]
    private GameObject[] aaArrows;
    
    /// <summary>
    /// Two panels for vsync off (0) and on (1).
    /// </summary>
    [SerializeField]
    private RectTransform[] vsyncValuePanels;
    [SerializeField]
    private GameObject[] vsyncArrows;

    /// <summary>
    /// Four panels for shadow indices 0..3. They are placed both by
    /// OnValueChanged/LoadGraphicsSettings and by MoveShadowValues.
    /// </summary>
    [SerializeField]
    private RectTransform[] shadowsValuePanels;
    [SerializeField]
    private GameObject[] shadowsArrows;

    /// <summary>
    /// Each *TitlePositions array has two targets. Entry 0 is the row's rest place and entry 1 is
    /// 50 units lower, where the next row normally rests. Shifting a row down therefore makes room
    /// beneath the highlighted row.
    /// </summary>
    private Vector3[] fovTitlePositions;
    private Vector3[] bgQualityTitlePositions;
    private Vector3[] aaTitlePositions;
    private Vector3[] vsyncTitlePositions;
    private Vector3[] shadowQualityTitlePositions;
    /// <summary>
    /// Indexed by a row's image status: 0 keeps the selector at y=50 and 1 brings it down to y=0.
    /// </summary>
    private Vector3[] selectorPanelPositions;
    /// <summary>
    /// Option slots: [0] is x=-300 (left, for options before the current one), [1] is the centre
    /// (current option), [2] is x=300 (right, for options after it).
    /// </summary>
    private Vector3[] selectorValuePositions;

    /// <summary>
    /// Image statuses are 0 or 1 and index both backgroundColors and selectorPanelPositions. While
    /// the graphics page is active, the switch in OnIndexChanged sets exactly one of them to 1.
    /// </summary>
    private int fullscreenImageStatus = 0;
    private int resolutionImageStatus = 0;
    private int fovImageStatus = 0;
    private int bgQualityImageStatus = 0;
    private int aaImageStatus = 0;
    private int vsyncImageStatus = 0;
    private int shadowQualityImageStatus = 0;

    /// <summary>
    /// Position statuses are 0 or 1 and index the matching *TitlePositions array. A value of 1
    /// means the row sits shifted down.
    /// </summary>
    private int fovPositionStatus = 0;
    private int bgQualityPositionStatus = 0;
    private int aaPositionStatus = 0;
    private int vsyncPositionStatus = 0;
    private int shadowQualityPositionStatus = 0;

    /// <summary>
    /// Current option of each row. Resolution runs 0..resolutions.Count-1, background quality 0..2,
    /// anti-aliasing and shadows 0..3, vsync 0..1. The Move* methods read these every frame.
    /// </summary>
    private int resolutionIndex;
    private int bgQualityIndex;
    public int aaIndex;
    private int vsyncIndex;
    private int shadowQualityIndex;

    /// <summary>
    /// resolutionPanelUsed (0 or 1) names the resolution panel now shown at the centre. moveLeft
    /// picks which side the other panel slides off to in MoveResolutionValues.
    /// </summary>
    private int resolutionPanelUsed = 0;
    private bool moveLeft = true;

    /// <summary>
    /// Display strings for resolutions. resolutionIndex indexes both this list and
    /// SettingsLoader.Instance.resolutions, so entries in the two must correspond one-to-one.
    /// </summary>
    public List<string> resolutions;

    /// <summary>
    /// Set by OnEnable to the first enabled instance. Other scripts reach this page through it.
    /// </summary>
    public static GraphicsSettings Instance { get; protected set; }

    /// <summary>
    /// The first enabled instance claims Instance. Any later one only logs an error and returns,
    /// leaving Instance pointing at the first.
    /// </summary>
    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- GraphicsSettings -- You cannot have two of these");
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Builds the animation target tables and then subscribes to menu input. The handlers index
    /// these arrays, so they must exist before any input event can arrive.
    /// </summary>
    void Start()
    {
        // Title and selector tables are sized 2 because position and image statuses are only 0 or
        // 1. The value table has three slots: left, centre, right.
        fovTitlePositions = new Vector3[2];
        bgQualityTitlePositions = new Vector3[2] ;
        aaTitlePositions = new Vector3[2];
        vsyncTitlePositions = new Vector3[2];
        shadowQualityTitlePositions = new Vector3[2];
        selectorPanelPositions = new Vector3[2];
        selectorValuePositions = new Vector3[3];

        // Rows are spaced 50 apart. FOV rests at y=50 and shifts to y=0, background quality rests
        // at y=0 and shifts to y=-50, and so on down to shadows at -150/-200.
        fovTitlePositions[0] = new Vector3(0f, 50f, 0f);
        fovTitlePositions[1] = new Vector3(0f, 0f, 0f);

        bgQualityTitlePositions[0] = new Vector3(0f, 0f, 0f);
        bgQualityTitlePositions[1] = new Vector3(0f, -50f, 0f);

        aaTitlePositions[0] = new Vector3(0f, -50f, 0f);
        aaTitlePositions[1] = new Vector3(0f, -100f, 0f);

        vsyncTitlePositions[0] = new Vector3(0f, -100f, 0f);
        vsyncTitlePositions[1] = new Vector3(0f, -150f, 0f);

        shadowQualityTitlePositions[0] = new Vector3(0f, -150f, 0f);
        shadowQualityTitlePositions[1] = new Vector3(0f, -200f, 0f);

        selectorPanelPositions[0] = new Vector3(0f, 50f, 0f);
        selectorPanelPositions[1] = new Vector3(0f, 0f, 0f);

        selectorValuePositions[0] = new Vector3(-300f, 0f, 0f);
        selectorValuePositions[1] = new Vector3(0f, 0f, 0f);
        selectorValuePositions[2] = new Vector3(300f, 0f, 0f);

        // Every input handler below is driven by MenuControl through these registrations, which
        // needs MenuControl.Instance already assigned by the time Start runs.
        MenuControl.Instance.RegisterOnIndexChanged(OnIndexChanged);
        MenuControl.Instance.RegisterOnValueChanged(OnValueChanged);
        MenuControl.Instance.RegisterOnReturnPressed(OnReturnPressed);
    }

    /// <summary>
    /// Each frame eases every animated element toward its target with t = 8 * deltaTime. At 60 fps
    /// t is about 0.133, so each frame closes roughly 13% of the remaining gap. Unity's Lerp clamps
    /// t to 1, so frames longer than 0.125 s snap straight to the target.
    /// </summary>
    void Update()
    {
        // While a dialog is open, all colors and positions on this page freeze where they are.
        if(MenuControl.Instance.menuStage == MenuStage.Dialog)
        {
            return;
        }

        //Colors
        fullscreenImage.color = Color.Lerp(fullscreenImage.color, MenuControl.Instance.backgroundColors[fullscreenImageStatus], 8f * Time.deltaTime);
        // The remaining rows use the same easing: backgroundColors[1] for a row whose status is 1
        // and backgroundColors[0] for the rest.
        resolutionImage.color = Color.Lerp(resolutionImage.color, MenuControl.Instance.backgroundColors[resolutionImageStatus], 8f * Time.deltaTime);
        fovImage.color = Color.Lerp(fovImage.color, MenuControl.Instance.backgroundColors[fovImageStatus], 8f * Time.deltaTime);
        bgQualityImage.color = Color.Lerp(bgQualityImage.color, MenuControl.Instance.backgroundColors[bgQualityImageStatus], 8f * Time.deltaTime);
        aaImage.color = Color.Lerp(aaImage.color, MenuControl.Instance.backgroundColors[aaImageStatus], 8f * Time.deltaTime);
        vsyncImage.color = Color.Lerp(vsyncImage.color, MenuControl.Instance.backgroundColors[vsyncImageStatus], 8f * Time.deltaTime);
        shadowQualityImage.color = Color.Lerp(shadowQualityImage.color, MenuControl.Instance.backgroundColors[shadowQualityImageStatus], 8f * Time.deltaTime);

        //Positions
        fovPanel.localPosition = Vector3.Lerp(fovPanel.localPosition, fovTitlePositions[fovPositionStatus], 8f * Time.deltaTime);
        // Title panels ease to their rest or shifted-down place according to their position
        // status.
        bgQualityPanel.localPosition = Vector3.Lerp(bgQualityPanel.localPosition, bgQualityTitlePositions[bgQualityPositionStatus], 8f * Time.deltaTime);
        aaPanel.localPosition = Vector3.Lerp(aaPanel.localPosition, aaTitlePositions[aaPositionStatus], 8f * Time.deltaTime);
        vsyncPanel.localPosition = Vector3.Lerp(vsyncPanel.localPosition, vsyncTitlePositions[vsyncPositionStatus], 8f * Time.deltaTime);
        shadowQualityPanel.localPosition = Vector3.Lerp(shadowQualityPanel.localPosition, shadowQualityTitlePositions[shadowQualityPositionStatus], 8f * Time.deltaTime);

        //Selector Panels
        resolutionSelectorPanel.localPosition = Vector3.Lerp(resolutionSelectorPanel.localPosition, selectorPanelPositions[resolutionImageStatus], 8f * Time.deltaTime);
        // Selector panels follow image status rather than position status, so only the highlighted
        // row's selector moves to y=0.
        fovSelectorPanel.localPosition = Vector3.Lerp(fovSelectorPanel.localPosition, selectorPanelPositions[fovImageStatus], 8f * Time.deltaTime);
        bgQualitySeletorPanel.localPosition = Vector3.Lerp(bgQualitySeletorPanel.localPosition, selectorPanelPositions[bgQualityImageStatus], 8f * Time.deltaTime);
        aaSelectorPanel.localPosition = Vector3.Lerp(aaSelectorPanel.localPosition, selectorPanelPositions[aaImageStatus], 8f * Time.deltaTime);
        vsyncSelectorPanel.localPosition = Vector3.Lerp(vsyncSelectorPanel.localPosition, selectorPanelPositions[vsyncImageStatus], 8f * Time.deltaTime);
        shadowQualitySelectorPanel.localPosition = Vector3.Lerp(shadowQualitySelectorPanel.localPosition, selectorPanelPositions[shadowQualityImageStatus], 8f * Time.deltaTime);

        // The option carousels ease toward layouts derived from the current option indices.
        MoveResolutionValues();
        MoveBGQualityValues();
        MoveAAValues();
        MoveVsyncValues();
        MoveShadowValues();
    }

    /// <summary>
    /// Handles up/down navigation; up is false for a move down. The first block enters the page
    /// from the settings title bar. It applies only while in the Settings menu at the title stage
    /// with title index 2 and a down press.
    /// </summary>
    private void OnIndexChanged(bool up)
    {
        if(MenuControl.Instance.menuStage == MenuStage.Settings && MenuControl.Instance.settingsStage == SettingsStage.Title 
            && SettingsControl.Instance.titleIndex == 2 && up == false)
        {
            //Navigation sound
            MenuControl.Instance.CallNavigation(false);

            // Entering the page gives the fullscreen row status 1, clears every other status, and
            // takes the highlight off the title bar via titleImageStatus.
            MenuControl.Instance.settingsStage = SettingsStage.Graphics;

            fullscreenImageStatus = 1;
            resolutionImageStatus = 0;
            fovImageStatus = 0;
            bgQualityImageStatus = 0;
            aaImageStatus = 0;
            vsyncImageStatus = 0;
            shadowQualityImageStatus = 0;

            fovPositionStatus = 0;
            bgQualityPositionStatus = 0;
            aaPositionStatus = 0;
            vsyncPositionStatus = 0;
            shadowQualityPositionStatus = 0;

            SettingsControl.Instance.titleImageStatus = 0;
            // Needed because settingsStage is now Graphics. Without the return, the block below
            // would treat this same press as a move inside the page and advance graphicsIndex.
            return;
        }

        // Inside the page, up moves the highlight toward row 0 and, from row 0, leaves to the
        // title bar. Down stops at row 6.
        if (MenuControl.Instance.settingsStage == SettingsStage.Graphics)
        {
            if(up)
            {
                //Navigation sound
                MenuControl.Instance.CallNavigation(false);

                if (graphicsIndex > 0)
                {
                    graphicsIndex--;
                }
                else
                {
                    // Leaving the page clears every row status and gives the highlight back to the
                    // title bar.
                    MenuControl.Instance.settingsStage = SettingsStage.Title;
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 0;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 0;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 0;
                    aaPositionStatus = 0;
                    vsyncPositionStatus = 0;
                    shadowQualityPositionStatus = 0;

                    SettingsControl.Instance.titleImageStatus = 1;
                    // Returns before the switch so that no row gets re-highlighted after the
                    // highlight has moved to the title bar.
                    return;
                }
            }
            else
            {
                // At row 6 a down press changes nothing and plays no sound. The switch below still
                // re-applies the row-6 layout.
                if (graphicsIndex < 6)
                {
                    //Navigation sound
                    MenuControl.Instance.CallNavigation(false);

                    graphicsIndex++;
                }
            }

            // Exactly one image status becomes 1. Position status is 1 for every titled row after
            // graphicsIndex, except at index 0 where all rows stay at rest. Example: at index 3,
            // FOV and background quality stay at 0, while AA, vsync and shadows shift down.
            switch (graphicsIndex)
            {
                // Fullscreen highlighted: nothing shifts, so the page keeps its rest layout.
                case 0:
                    fullscreenImageStatus = 1;
                    resolutionImageStatus = 0;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 0;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 0;
                    aaPositionStatus = 0;
                    vsyncPositionStatus = 0;
                    shadowQualityPositionStatus = 0;

                    break;
                // Resolution highlighted: every titled row lies below it and shifts down.
                case 1:
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 1;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 0;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 1;
                    bgQualityPositionStatus = 1;
                    aaPositionStatus = 1;
                    vsyncPositionStatus = 1;
                    shadowQualityPositionStatus = 1;

                    break;
                case 2:
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 0;
                    fovImageStatus = 1;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 0;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 1;
                    aaPositionStatus = 1;
                    vsyncPositionStatus = 1;
                    shadowQualityPositionStatus = 1;

                    break;
                case 3:
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 0;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 1;
                    aaImageStatus = 0;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 0;
                    aaPositionStatus = 1;
                    vsyncPositionStatus = 1;
                    shadowQualityPositionStatus = 1;

                    break;
                case 4:
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 0;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 1;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 0;
                    aaPositionStatus = 0;
                    vsyncPositionStatus = 1;
                    shadowQualityPositionStatus = 1;

                    break;
                case 5:
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 0;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 0;
                    vsyncImageStatus = 1;
                    shadowQualityImageStatus = 0;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 0;
                    aaPositionStatus = 0;
                    vsyncPositionStatus = 0;
                    shadowQualityPositionStatus = 1;

                    break;
                // Last row highlighted: no rows lie below it, so every position status returns to
                // 0.
                case 6:
                    fullscreenImageStatus = 0;
                    resolutionImageStatus = 0;
                    fovImageStatus = 0;
                    bgQualityImageStatus = 0;
                    aaImageStatus = 0;
                    vsyncImageStatus = 0;
                    shadowQualityImageStatus = 1;

                    fovPositionStatus = 0;
                    bgQualityPositionStatus = 0;
                    aaPositionStatus = 0;
                    vsyncPositionStatus = 0;
                    shadowQualityPositionStatus = 0;

                    break;
            }
        }
    }

    /// <summary>
    /// Handles left/right on the highlighted row: it changes that row's option, saves it, and
    /// applies it. The sound plays for any row, but row 0 (fullscreen) has no case here and changes
    /// only on return.
    /// </summary>
    private void OnValueChanged(bool left)
    {
        if(MenuControl.Instance.settingsStage == SettingsStage.Graphics)
        {
            //Navigation sound
            MenuControl.Instance.CallNavigation(false);

            switch (graphicsIndex)
            {
                case 1:
                    if (left)
                    {
                        // A left press puts the incoming value on the left slot. moveLeft = false
                        // makes MoveResolutionValues send the outgoing panel to the right.
                        moveLeft = false;

                        resolutionIndex = Mathf.Clamp(resolutionIndex - 1, 0, resolutions.Count - 1);

                        // Swaps roles. The idle panel receives the new text, is snapped to the
                        // left off-screen slot, and becomes the used panel. The previously centred
                        // panel then slides away in Update.
                        if(resolutionPanelUsed == 0)
                        {
                            resolutionValueTexts[1].text = resolutions[resolutionIndex];
                            resolutionPanelUsed = 1;
                            resolutionValuePanels[1].localPosition = selectorValuePositions[0];
                        }
                        else
                        {
                            resolutionValueTexts[0].text = resolutions[resolutionIndex];
                            resolutionPanelUsed = 0;
                            resolutionValuePanels[0].localPosition = selectorValuePositions[0];
                        }

                        // At the first resolution there is nothing further left, so the left arrow
                        // is hidden.
                        if (resolutionIndex == 0)
                        {
                            resolutionArrows[0].SetActive(false);
                        }
                    }
                    else
                    {
                        // A right press mirrors the left one. The new panel starts at x=300 and
                        // the old one leaves toward x=-300.
                        moveLeft = true;

                        resolutionIndex = Mathf.Clamp(resolutionIndex + 1, 0, resolutions.Count - 1);

                        if (resolutionPanelUsed == 0)
                        {
                            resolutionValueTexts[1].text = resolutions[resolutionIndex];
                            resolutionPanelUsed = 1;
                            resolutionValuePanels[1].localPosition = selectorValuePositions[2];
                        }
                        else
                        {
                            resolutionValueTexts[0].text = resolutions[resolutionIndex];
                            resolutionPanelUsed = 0;
                            resolutionValuePanels[0].localPosition = selectorValuePositions[2];
                        }

                        if (resolutionIndex == resolutions.Count - 1)
                        {
                            resolutionArrows[1].SetActive(false);
                        }
                    }

                    // Shows each arrow again whenever the index is away from its end, so after any
                    // press both arrows reflect the current position.
                    if (resolutionIndex != 0)
                    {
                        resolutionArrows[0].SetActive(true);
                    }
                    if (resolutionIndex != resolutions.Count - 1)
                    {
                        resolutionArrows[1].SetActive(true);
                    }

                    // Saves the choice and resizes the window immediately, keeping whatever
                    // fullscreen mode is active.
                    SettingsLoader.Instance.settings.Resolution = resolutionIndex;

                    Screen.SetResolution(SettingsLoader.Instance.resolutions[resolutionIndex].width, SettingsLoader.Instance.resolutions[resolutionIndex].height, Screen.fullScreen);
                    break;
                case 2:
                    if (left)
                    {
                        // Example: at 35 a left press gives Clamp(34, 35, 90) = 35, so the value
                        // stays at the lower bound.
                        fovSlider.value = Mathf.Clamp(fovSlider.value - 1, 35, 90);
                    }
                    else
                    {
                        fovSlider.value = Mathf.Clamp(fovSlider.value + 1, 35, 90);
                    }

                    // The same integer goes to the saved settings and to the camera controller.
                    // The slider holds a float, so it is cast.
                    SettingsLoader.Instance.settings.FOV = CameraController.Instance.fovSetting = (int)fovSlider.value;

                    fovText.text = " FOV: " + fovSlider.value.ToString();
                    break;
                // Background quality uses indices 0..2. Panels are not moved here;
                // MoveBGQualityValues eases them to match the new bgQualityIndex.
                case 3:
                    if (left)
                    {
                        bgQualityIndex = Mathf.Clamp(bgQualityIndex - 1, 0, 2);
                        if (bgQualityIndex == 0)
                        {
                            bgQualityArrows[0].SetActive(false);
                        }
                    }
                    else
                    {
                        bgQualityIndex = Mathf.Clamp(bgQualityIndex + 1, 0, 2);
                        if (bgQualityIndex == 2)
                        {
                            bgQualityArrows[1].SetActive(false);
                        }
                    }

                    if (bgQualityIndex != 0)
                    {
                        bgQualityArrows[0].SetActive(true);
                    }
                    if (bgQualityIndex != 2)
                    {
                        bgQualityArrows[1].SetActive(true);
                    }

                    SettingsLoader.Instance.settings.BackgroundQuality = bgQualityIndex;
                    // The new level is also applied to the background particle effect right away.
                    BackgroundParticleController.Instance.SetQuality(bgQualityIndex);
                    break;
                // Anti-aliasing uses indices 0..3. This handler only records the index in the
                // settings object and makes no engine call.
                case 4:
                    if (left)
                    {
                        aaIndex = Mathf.Clamp(aaIndex - 1, 0, 3);
                        if (aaIndex == 0)
                        {
                            aaArrows[0].SetActive(false);
                        }
                    }
                    else
                    {
                        aaIndex = Mathf.Clamp(aaIndex + 1, 0, 3);
                        if (aaIndex == 3)
                        {
                            aaArrows[1].SetActive(false);
                        }
                    }

                    if (aaIndex != 0)
                    {
                        aaArrows[0].SetActive(true);
                    }
                    if (aaIndex != 3)
                    {
                        aaArrows[1].SetActive(true);
                    }

                    SettingsLoader.Instance.settings.AntiAliasing = aaIndex;
                    break;
                // Vsync steps the opposite way from the other rows: left raises the index and
                // right lowers it, clamped to 0..1. The arrow shown is the one that leads to the
                // other state.
                case 5:
                    if (left)
                    {
                        vsyncIndex = Mathf.Clamp(vsyncIndex + 1, 0, 1);
                    }
                    else
                    {
                        vsyncIndex = Mathf.Clamp(vsyncIndex - 1, 0, 1);
                    }

                    if (vsyncIndex == 0)
                    {
                        SettingsLoader.Instance.settings.Vsync = false;
                        // The index is used directly as vSyncCount, so 0 means no vsync and 1
                        // means wait for every vertical blank.
                        QualitySettings.vSyncCount = vsyncIndex;
                        vsyncArrows[0].SetActive(true);
                        vsyncArrows[1].SetActive(false);
                    }
                    if (vsyncIndex == 1)
                    {
                        SettingsLoader.Instance.settings.Vsync = true;
                        QualitySettings.vSyncCount = vsyncIndex;
                        vsyncArrows[1].SetActive(true);
                        vsyncArrows[0].SetActive(false);
                    }
                    break;
                // Shadow quality uses indices 0..3. Besides saving, each index maps to engine
                // shadow settings, and the panels are placed directly, so this row jumps instead
                // of sliding.
                case 6:
                    if (left)
                    {
                        shadowQualityIndex = Mathf.Clamp(shadowQualityIndex - 1, 0, 3);
                        if (shadowQualityIndex == 0)
                        {
                            shadowsArrows[0].SetActive(false);
                        }
                    }
                    else
                    {
                        shadowQualityIndex = Mathf.Clamp(shadowQualityIndex + 1, 0, 3);
                        if (shadowQualityIndex == 3)
                        {
                            shadowsArrows[1].SetActive(false);
                        }
                    }

                    if (shadowQualityIndex != 0)
                    {
                        shadowsArrows[0].SetActive(true);
                    }
                    if (shadowQualityIndex != 3)
                    {
                        shadowsArrows[1].SetActive(true);
                    }

                    SettingsLoader.Instance.settings.ShadowQuality = shadowQualityIndex;

                    switch (shadowQualityIndex)
                    {
                        // Index 0: all shadow types at high resolution with 4 cascades.
                        case 0:
                            QualitySettings.shadows = ShadowQuality.All;
                            QualitySettings.shadowResolution = ShadowResolution.High;
                            QualitySettings.shadowCascades = 4;

                            shadowsValuePanels[0].localPosition = selectorValuePositions[1];
                            shadowsValuePanels[1].localPosition = selectorValuePositions[2];
                            shadowsValuePanels[2].localPosition = selectorValuePositions[2];
                            shadowsValuePanels[3].localPosition = selectorValuePositions[2];

                            shadowsArrows[0].SetActive(false);

                            break;
                        // Index 1: all shadow types at medium resolution with 2 cascades.
                        case 1:
                            QualitySettings.shadows = ShadowQuality.All;
                            QualitySettings.shadowResolution = ShadowResolution.Medium;
                            QualitySettings.shadowCascades = 2;

                            shadowsValuePanels[0].localPosition = selectorValuePositions[0];
                            shadowsValuePanels[1].localPosition = selectorValuePositions[1];
                            shadowsValuePanels[2].localPosition = selectorValuePositions[2];
                            shadowsValuePanels[3].localPosition = selectorValuePositions[2];

                            break;
                        // Index 2: hard shadows only, low resolution, no cascades.
                        case 2:
                            QualitySettings.shadows = ShadowQuality.HardOnly;
                            QualitySettings.shadowResolution = ShadowResolution.Low;
                            QualitySettings.shadowCascades = 0;

                            shadowsValuePanels[0].localPosition = selectorValuePositions[0];
                            shadowsValuePanels[1].localPosition = selectorValuePositions[0];
                            shadowsValuePanels[2].localPosition = selectorValuePositions[1];
                            shadowsValuePanels[3].localPosition = selectorValuePositions[2];

                            break;
                        // Index 3 turns shadows off and leaves the shadow resolution and cascade
                        // count as they were.
                        case 3:
                            QualitySettings.shadows = ShadowQuality.Disable;

                            shadowsValuePanels[0].localPosition = selectorValuePositions[0];
                            shadowsValuePanels[1].localPosition = selectorValuePositions[0];
                            shadowsValuePanels[2].localPosition = selectorValuePositions[0];
                            shadowsValuePanels[3].localPosition = selectorValuePositions[1];

                            shadowsArrows[1].SetActive(false);

                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The return key acts only when the Settings menu is in the graphics stage with the fullscreen
    /// row highlighted. It flips the toggle, saves the new state and applies it to the screen.
    /// </summary>
    private void OnReturnPressed(MenuStage menuStage)
    {
        if (menuStage == MenuStage.Settings && MenuControl.Instance.settingsStage == SettingsStage.Graphics)
        {
            if (graphicsIndex == 0)
            {
                MenuControl.Instance.CallNavigation(false);

                fullscreenToggle.isOn = !fullscreenToggle.isOn;
                SettingsLoader.Instance.settings.Fullscreen = fullscreenToggle.isOn;
                Screen.fullScreen = fullscreenToggle.isOn;
            }
        }
    }

    /// <summary>
    /// Eases the used resolution panel to the centre and the other one off to a side: left when
    /// moveLeft is true, right otherwise. Example: a right press sets moveLeft, so the new panel
    /// travels from x=300 to 0 while the old one travels from 0 to x=-300.
    /// </summary>
    private void MoveResolutionValues()
    {
        if (moveLeft)
        {
            if (resolutionPanelUsed == 0)
            {
                resolutionValuePanels[0].localPosition = Vector3.Lerp(resolutionValuePanels[0].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                resolutionValuePanels[1].localPosition = Vector3.Lerp(resolutionValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
            }
            else
            {
                resolutionValuePanels[1].localPosition = Vector3.Lerp(resolutionValuePanels[1].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                resolutionValuePanels[0].localPosition = Vector3.Lerp(resolutionValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
            }
        }
        else
        {
            if (resolutionPanelUsed == 0)
            {
                resolutionValuePanels[0].localPosition = Vector3.Lerp(resolutionValuePanels[0].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                resolutionValuePanels[1].localPosition = Vector3.Lerp(resolutionValuePanels[1].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
            }
            else
            {
                resolutionValuePanels[1].localPosition = Vector3.Lerp(resolutionValuePanels[1].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                resolutionValuePanels[0].localPosition = Vector3.Lerp(resolutionValuePanels[0].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Carousel layout for background quality: panels before the index go left, the indexed panel
    /// goes to the centre, and later ones go right. Example: at index 1, panel 0 heads to x=-300,
    /// panel 1 to 0, and panel 2 to x=300.
    /// </summary>
    private void MoveBGQualityValues()
    {
        switch (bgQualityIndex)
        {
            case 0:
                bgQualityValuePanels[0].localPosition = Vector3.Lerp(bgQualityValuePanels[0].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                bgQualityValuePanels[1].localPosition = Vector3.Lerp(bgQualityValuePanels[1].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                bgQualityValuePanels[2].localPosition = Vector3.Lerp(bgQualityValuePanels[2].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 1:
                bgQualityValuePanels[0].localPosition = Vector3.Lerp(bgQualityValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                bgQualityValuePanels[1].localPosition = Vector3.Lerp(bgQualityValuePanels[1].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                bgQualityValuePanels[2].localPosition = Vector3.Lerp(bgQualityValuePanels[2].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 2:
                bgQualityValuePanels[0].localPosition = Vector3.Lerp(bgQualityValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                bgQualityValuePanels[1].localPosition = Vector3.Lerp(bgQualityValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                bgQualityValuePanels[2].localPosition = Vector3.Lerp(bgQualityValuePanels[2].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                break;
        }
    }

    /// <summary>
    /// Same carousel rule with four anti-aliasing panels. An index outside 0..3 matches no case and
    /// leaves the panels where they are.
    /// </summary>
    private void MoveAAValues()
    {
        switch (aaIndex)
        {
            case 0:
                aaValuePanels[0].localPosition = Vector3.Lerp(aaValuePanels[0].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                aaValuePanels[1].localPosition = Vector3.Lerp(aaValuePanels[1].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                aaValuePanels[2].localPosition = Vector3.Lerp(aaValuePanels[2].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                aaValuePanels[3].localPosition = Vector3.Lerp(aaValuePanels[3].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 1:
                aaValuePanels[0].localPosition = Vector3.Lerp(aaValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                aaValuePanels[1].localPosition = Vector3.Lerp(aaValuePanels[1].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                aaValuePanels[2].localPosition = Vector3.Lerp(aaValuePanels[2].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                aaValuePanels[3].localPosition = Vector3.Lerp(aaValuePanels[3].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 2:
                aaValuePanels[0].localPosition = Vector3.Lerp(aaValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                aaValuePanels[1].localPosition = Vector3.Lerp(aaValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                aaValuePanels[2].localPosition = Vector3.Lerp(aaValuePanels[2].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                aaValuePanels[3].localPosition = Vector3.Lerp(aaValuePanels[3].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 3:
                aaValuePanels[0].localPosition = Vector3.Lerp(aaValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                aaValuePanels[1].localPosition = Vector3.Lerp(aaValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                aaValuePanels[2].localPosition = Vector3.Lerp(aaValuePanels[2].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                aaValuePanels[3].localPosition = Vector3.Lerp(aaValuePanels[3].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                break;
        }
    }

    /// <summary>
    /// Vsync layout: at index 0 the "off" panel is centred and the "on" panel waits at the left. At
    /// index 1 "off" goes to the right and "on" is centred, matching the reversed key direction in
    /// OnValueChanged.
    /// </summary>
    private void MoveVsyncValues()
    {
        switch (vsyncIndex)
        {
            case 0:
                vsyncValuePanels[0].localPosition = Vector3.Lerp(vsyncValuePanels[0].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                vsyncValuePanels[1].localPosition = Vector3.Lerp(vsyncValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                break;
            case 1:
                vsyncValuePanels[0].localPosition = Vector3.Lerp(vsyncValuePanels[0].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                vsyncValuePanels[1].localPosition = Vector3.Lerp(vsyncValuePanels[1].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                break;
        }
    }

    /// <summary>
    /// Same carousel rule as anti-aliasing, targeting the same positions that OnValueChanged
    /// already snapped the shadow panels to.
    /// </summary>
    private void MoveShadowValues()
    {
        switch (shadowQualityIndex)
        {
            case 0:
                shadowsValuePanels[0].localPosition = Vector3.Lerp(shadowsValuePanels[0].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                shadowsValuePanels[1].localPosition = Vector3.Lerp(shadowsValuePanels[1].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                shadowsValuePanels[2].localPosition = Vector3.Lerp(shadowsValuePanels[2].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                shadowsValuePanels[3].localPosition = Vector3.Lerp(shadowsValuePanels[3].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 1:
                shadowsValuePanels[0].localPosition = Vector3.Lerp(shadowsValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                shadowsValuePanels[1].localPosition = Vector3.Lerp(shadowsValuePanels[1].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                shadowsValuePanels[2].localPosition = Vector3.Lerp(shadowsValuePanels[2].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                shadowsValuePanels[3].localPosition = Vector3.Lerp(shadowsValuePanels[3].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 2:
                shadowsValuePanels[0].localPosition = Vector3.Lerp(shadowsValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                shadowsValuePanels[1].localPosition = Vector3.Lerp(shadowsValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                shadowsValuePanels[2].localPosition = Vector3.Lerp(shadowsValuePanels[2].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                shadowsValuePanels[3].localPosition = Vector3.Lerp(shadowsValuePanels[3].localPosition, selectorValuePositions[2], 8f * Time.deltaTime);
                break;
            case 3:
                shadowsValuePanels[0].localPosition = Vector3.Lerp(shadowsValuePanels[0].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                shadowsValuePanels[1].localPosition = Vector3.Lerp(shadowsValuePanels[1].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                shadowsValuePanels[2].localPosition = Vector3.Lerp(shadowsValuePanels[2].localPosition, selectorValuePositions[0], 8f * Time.deltaTime);
                shadowsValuePanels[3].localPosition = Vector3.Lerp(shadowsValuePanels[3].localPosition, selectorValuePositions[1], 8f * Time.deltaTime);
                break;
        }
    }
    /// <summary>
    /// Applies a saved Settings object to the engine and the page. Most panels are placed instantly
    /// rather than eased. The saved indices are used to index arrays directly, so they must lie
    /// within each row's range. Arrows are only hidden here, never reactivated.
    /// </summary>
    public void LoadGraphicsSettings(Settings settings)
    {
        //Resolution
        resolutionIndex = settings.Resolution;
        // Only panel 0 gets the text, which matches the default resolutionPanelUsed of 0 with
        // panel 0 as the centred one.
        resolutionValueTexts[0].text = resolutions[resolutionIndex];

        if (resolutionIndex == 0)
        {
            resolutionArrows[0].SetActive(false);
        }

        if (resolutionIndex == resolutions.Count - 1)
        {
            resolutionArrows[1].SetActive(false);
        }

        // Runs before the saved fullscreen flag is applied, so it uses the current mode. The
        // Screen.fullScreen assignment below then switches to the saved mode.
        Screen.SetResolution(SettingsLoader.Instance.resolutions[resolutionIndex].width, SettingsLoader.Instance.resolutions[resolutionIndex].height, Screen.fullScreen);

        //Fullscreen
        bool fullscreen = settings.Fullscreen;
        fullscreenToggle.isOn = fullscreen;
        Screen.fullScreen = fullscreen;

        //FOV
        fovSlider.value = CameraController.Instance.fovSetting = settings.FOV;
        // The slider, the camera's FOV and the label all take the saved value. The label uses the
        // same format as OnValueChanged.
        fovText.text = " FOV: " + fovSlider.value.ToString();

        //Background Quality
        bgQualityIndex = settings.BackgroundQuality;
        // Centres the saved panel and, if it isn't the first, moves panel 0 to the left. Any other
        // panel is left for MoveBGQualityValues to ease into place on later frames.
        bgQualityValuePanels[bgQualityIndex].localPosition = selectorValuePositions[1];
        if (bgQualityIndex != 0)
        {
            bgQualityValuePanels[0].localPosition = selectorValuePositions[0];
        }
        BackgroundParticleController.Instance.SetQuality(bgQualityIndex);

        //Vsync
        bool vsync = settings.Vsync;
        // Places the vsync panels in the same layout MoveVsyncValues targets, hides the arrow that
        // would go past the current state, and applies vSyncCount.
        if (vsync == false)
        {
            vsyncIndex = 0;
            vsyncValuePanels[0].localPosition = selectorValuePositions[1];
            vsyncValuePanels[1].localPosition = selectorValuePositions[0];
            vsyncArrows[1].SetActive(false);
            QualitySettings.vSyncCount = vsyncIndex;
        }
        else if (vsync == true)
        {
            vsyncIndex = 1;
            vsyncValuePanels[0].localPosition = selectorValuePositions[2];
            vsyncValuePanels[1].localPosition = selectorValuePositions[1];
            vsyncArrows[0].SetActive(false);
            QualitySettings.vSyncCount = vsyncIndex;
        }

        //Anti Aliasing
        aaIndex = settings.AntiAliasing;
        // Snaps the anti-aliasing panels to the carousel layout for the saved index and hides the
        // arrow at either end.
        switch (aaIndex)
        {
            case 0:
                aaValuePanels[0].localPosition = selectorValuePositions[1];
                aaValuePanels[1].localPosition = selectorValuePositions[2];
                aaValuePanels[2].localPosition = selectorValuePositions[2];
                aaValuePanels[3].localPosition = selectorValuePositions[2];
                aaArrows[0].SetActive(false);
                break;
            case 1:
                aaValuePanels[0].localPosition = selectorValuePositions[0];
                aaValuePanels[1].localPosition = selectorValuePositions[1];
                aaValuePanels[2].localPosition = selectorValuePositions[2];
                aaValuePanels[3].localPosition = selectorValuePositions[2];
                break;
            case 2:
                aaValuePanels[0].localPosition = selectorValuePositions[0];
                aaValuePanels[1].localPosition = selectorValuePositions[0];
                aaValuePanels[2].localPosition = selectorValuePositions[1];
                aaValuePanels[3].localPosition = selectorValuePositions[2];
                break;
            case 3:
                aaValuePanels[0].localPosition = selectorValuePositions[0];
                aaValuePanels[1].localPosition = selectorValuePositions[0];
                aaValuePanels[2].localPosition = selectorValuePositions[0];
                aaValuePanels[3].localPosition = selectorValuePositions[1];
                aaArrows[1].SetActive(false);
                break;
        }

        //Shadow Quality
        shadowQualityIndex = settings.ShadowQuality;
        // Uses the same engine shadow settings and panel layout per index as the shadow case in
        // OnValueChanged.
        switch (shadowQualityIndex)
        {
            case 0:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowResolution = ShadowResolution.High;
                QualitySettings.shadowCascades = 4;

                shadowsValuePanels[0].localPosition = selectorValuePositions[1];
                shadowsValuePanels[1].localPosition = selectorValuePositions[2];
                shadowsValuePanels[2].localPosition = selectorValuePositions[2];
                shadowsValuePanels[3].localPosition = selectorValuePositions[2];

                shadowsArrows[0].SetActive(false);

                break;
            case 1:
                QualitySettings.shadows = ShadowQuality.All;
                QualitySettings.shadowResolution = ShadowResolution.Medium;
                QualitySettings.shadowCascades = 2;

                shadowsValuePanels[0].localPosition = selectorValuePositions[0];
                shadowsValuePanels[1].localPosition = selectorValuePositions[1];
                shadowsValuePanels[2].localPosition = selectorValuePositions[2];
                shadowsValuePanels[3].localPosition = selectorValuePositions[2];
                
                break;
            case 2:
                QualitySettings.shadows = ShadowQuality.HardOnly;
                QualitySettings.shadowResolution = ShadowResolution.Low;
                QualitySettings.shadowCascades = 0;

                shadowsValuePanels[0].localPosition = selectorValuePositions[0];
                shadowsValuePanels[1].localPosition = selectorValuePositions[0];
                shadowsValuePanels[2].localPosition = selectorValuePositions[1];
                shadowsValuePanels[3].localPosition = selectorValuePositions[2];

                break;
            case 3:
                QualitySettings.shadows = ShadowQuality.Disable;

                shadowsValuePanels[0].localPosition = selectorValuePositions[0];
                shadowsValuePanels[1].localPosition = selectorValuePositions[0];
                shadowsValuePanels[2].localPosition = selectorValuePositions[0];
                shadowsValuePanels[3].localPosition = selectorValuePositions[1];

                shadowsArrows[1].SetActive(false);

                break;
        }
    }

    /// <summary>
    /// Returns the highlight to row 0 and clears every row status. It then writes colors and
    /// positions directly rather than easing them, so the page shows its rest state at once. Option
    /// indices and applied settings are left unchanged.
    /// </summary>
    public void Reset()
    {
        graphicsIndex = 0;

        fullscreenImageStatus = 0;
        resolutionImageStatus = 0;
        fovImageStatus = 0;
        bgQualityImageStatus = 0;
        aaImageStatus = 0;
        vsyncImageStatus = 0;
        shadowQualityImageStatus = 0;

        fovPositionStatus = 0;
        bgQualityPositionStatus = 0;
        aaPositionStatus = 0;
        vsyncPositionStatus = 0;
        shadowQualityPositionStatus = 0;

        // Assigning the colors directly skips the fade that Update would otherwise run from the
        // previous highlight.
        fullscreenImage.color = MenuControl.Instance.backgroundColors[fullscreenImageStatus];
        resolutionImage.color = MenuControl.Instance.backgroundColors[resolutionImageStatus];
        fovImage.color = MenuControl.Instance.backgroundColors[fovImageStatus];
        bgQualityImage.color = MenuControl.Instance.backgroundColors[bgQualityImageStatus];
        aaImage.color = MenuControl.Instance.backgroundColors[aaImageStatus];
        vsyncImage.color = MenuControl.Instance.backgroundColors[vsyncImageStatus];
        shadowQualityImage.color = MenuControl.Instance.backgroundColors[shadowQualityImageStatus];

        //Positions
        fovPanel.localPosition = fovTitlePositions[fovPositionStatus];
        // Title panels jump straight to their rest places.
        bgQualityPanel.localPosition = bgQualityTitlePositions[bgQualityPositionStatus];
        aaPanel.localPosition = aaTitlePositions[aaPositionStatus];
        vsyncPanel.localPosition = vsyncTitlePositions[vsyncPositionStatus];
        shadowQualityPanel.localPosition = shadowQualityTitlePositions[shadowQualityPositionStatus];

        //Selector Panels
        resolutionSelectorPanel.localPosition = selectorPanelPositions[resolutionImageStatus];
        // Selector panels jump straight to y=50, the non-highlighted place, since every image
        // status is now 0.
        fovSelectorPanel.localPosition = selectorPanelPositions[fovImageStatus];
        bgQualitySeletorPanel.localPosition = selectorPanelPositions[bgQualityImageStatus];
        aaSelectorPanel.localPosition = selectorPanelPositions[aaImageStatus];
        vsyncSelectorPanel.localPosition = selectorPanelPositions[vsyncImageStatus];
        shadowQualitySelectorPanel.localPosition = selectorPanelPositions[shadowQualityImageStatus];
    }
}
