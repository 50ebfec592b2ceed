/*
 * Main menu screen: its buttons load the credits, options, story and free-play scenes through the
 * game manager, Escape quits the application, and a button toggles fullscreen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : ScreenBehavior
{
    public Button quitButton;

    public Button fullscreenButton;

    /// <summary>
    /// Windowed size restored when leaving fullscreen; it stays 960×540 until a window size is
    /// saved.
    /// </summary>
    private int windowWidth = 960;

    private int windowHeight = 540;

    public void OpenCredits()
    {
        gm.LoadScene(SceneState.CREDITS);
    }

    public void OpenOptions()
    {
        gm.LoadScene(SceneState.OPTIONS);
    }

    public void OpenStory(string _tableID)
    {
        gm.SetTable(_tableID);
        gm.LoadScene(SceneState.STORY_PROGRESS);
    }

    public void OpenFree()
    {
        // Free play always uses the kanji table.
        gm.SetTable("kanji");
        gm.LoadScene(SceneState.FREE_SELECT);
    }


    /// <summary>
    /// Language buttons read COMPLETE for the active language.
    /// </summary>
    public override GraphState GetGraphState(string UIElementID)
    {
        return UIElementID switch
        {
            "" => GraphState.ENABLED,
            "french button" => gm.lang == Language.FR ? GraphState.COMPLETE : GraphState.ENABLED,
            "english button" => gm.lang == Language.EN ? GraphState.COMPLETE : GraphState.ENABLED,
            _ => base.GetGraphState(UIElementID),
        };
    }

    protected override void Init()
    {
        quitButton.gameObject.SetActive(true);
        quitButton.onClick.AddListener(Quit);
        fullscreenButton.gameObject.SetActive(true);
        fullscreenButton.onClick.AddListener(ToggleFullscreen);
    }

    protected override void Tick()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Quit();
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ToggleFullscreen()
    {
        if (Screen.fullScreen)
        {
            Screen.SetResolution(windowWidth, windowHeight, FullScreenMode.Windowed, Screen.currentResolution.refreshRateRatio);
        }
        else
        {
            // The current window size is saved before switching so it can be restored later.
            windowWidth = Screen.width;
            windowHeight = Screen.height;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.FullScreenWindow, Screen.currentResolution.refreshRateRatio);
        }
        Screen.fullScreen = !Screen.fullScreen;
    }
}
