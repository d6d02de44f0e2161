/*
 * Runs a two-choice quit prompt from MenuControl's shared navigation events, acting only while the
 * menu is in the Exit stage. Up and down move exitIndex between 0 (quit) and 1 (cancel) and mark
 * which image is highlighted, Update eases their colours towards that choice, and Return either
 * quits or hands control back to MenuControl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ExitPrompt : MonoBehaviour
{
    public static ExitPrompt Instance { get; protected set; }

    public int exitIndex = 0;

    [SerializeField]
    private Image yesImage = null, noImage = null;

    /// <summary>
    /// Each status indexes MenuControl.backgroundColors, with 1 marking the highlighted choice; yes
    /// starts highlighted to match exitIndex 0.
    /// </summary>
    private int yesStatus = 1, noStatus = 0;

    void OnEnable()
    {
        if (Instance != null)
        {
            Debug.LogError("-- ExitPrompt -- You cannot have two of these");
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        MenuControl.Instance.RegisterOnIndexChanged(OnIndexChanged);
        MenuControl.Instance.RegisterOnReturnPressed(OnReturnPressed);
    }

    void Update()
    {
        if (MenuControl.Instance.menuStage != MenuStage.Exit)
            return;

        // 8f * Time.deltaTime closes part of the remaining gap each frame, about 13% at 60 frames
        // per second, so the colour eases in rather than snapping.
        yesImage.color = Color.Lerp(yesImage.color, MenuControl.Instance.backgroundColors[yesStatus], 8f * Time.deltaTime);
        noImage.color = Color.Lerp(noImage.color, MenuControl.Instance.backgroundColors[noStatus], 8f * Time.deltaTime);
    }

    private void OnIndexChanged(bool up)
    {
        if (MenuControl.Instance.menuStage == MenuStage.Exit)
        {
            MenuControl.Instance.CallNavigation(false);

            if (up)
            {
                // The clamp keeps the index at 0 or 1, so pressing up on the first choice leaves
                // it there.
                exitIndex = Mathf.Clamp(exitIndex - 1, 0, 1);
                yesStatus = 1;
                noStatus = 0;
            }
            else
            {
                exitIndex = Mathf.Clamp(exitIndex + 1, 0, 1);
                yesStatus = 0;
                noStatus = 1;
            }
        }
    }

    private void OnReturnPressed(MenuStage menuStage)
    {
        if (menuStage == MenuStage.Exit)
        {
            MenuControl.Instance.CallNavigation(false);

            if (exitIndex == 0)
            {
                Application.Quit();
            }
            else
            {
                MenuControl.Instance.AbortExit();
            }
        }
    }

    IEnumerator QuitTimer()
    {
        yield return new WaitForSeconds(1f);

        Application.Quit();
    }

    /// <summary>
    /// Sets the colours directly instead of easing, so the prompt reappears with yes already
    /// highlighted.
    /// </summary>
    public void Reset()
    {
        exitIndex = 0;
        yesStatus = 1;
        noStatus = 0;

        yesImage.color = MenuControl.Instance.backgroundColors[yesStatus];
        noImage.color = MenuControl.Instance.backgroundColors[noStatus];
    }
}
