/*
 * Screen for one deck of the story table, picked by gm.learnDeckIndex. Init builds a tile for each
 * symbol in the deck's range, shows the best times, and sets up the progress and error-mode
 * toggles. GetGraphState reads the deck's stored highscores, where -1 means no time yet. The
 * "learn" (match) steps are always open. The "memorize" (input) steps open once a hard or chill
 * match time exists. The next-deck arrow appears only after a hard or chill input time. The
 * navigation and start methods write to the GameManager and then load a scene, so the choice
 * carries across the scene load.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryDeck : ScreenBehavior
{
    public Transform tilesParent;
    public GameObject symbolTilePrefab;

    public TMP_Text deckNameText;

    public TMP_Text learnEasyTimeText;
    public TMP_Text learnNormalTimeText;
    public TMP_Text learnHardTimeText;
    public TMP_Text learnChillTimeText;

    public TMP_Text memorizeEasyTimeText;
    public TMP_Text memorizeNormalTimeText;
    public TMP_Text memorizeHardTimeText;
    public TMP_Text memorizeChillTimeText;

    public TMP_Text errorModeToggleText;

    public GameObject[] chillModeUIElements;
    public GameObject[] errorModesUIElements;

    public Image autoSkipToggle;
    public GameObject autoProgressText;
    public GameObject manualProgressText;

    /// <summary>
    /// Both fields are set in Init and read by GetGraphState, which InitUI calls through the
    /// UIElements only after Init has run.
    /// </summary>
    LearnDeck learnDeck;
    DeckProgress deckProgress;


    public override void BackToMenu()
    {
        gm.LoadScene(SceneState.STORY_PROGRESS);
    }

    public void GoToPreviousDeck()
    {
        // The index changes first and then the same scene reloads, so the new screen's Init reads
        // the new deck.
        gm.learnDeckIndex--;
        gm.LoadScene(SceneState.STORY_DECK);
    }

    public void GoToNextDeck()
    {
        gm.learnDeckIndex++;
        gm.LoadScene(SceneState.STORY_DECK);
    }

    public override GraphState GetGraphState(string UIElementID)
    {
        // Each check compares against -1, the value for a mode that has no recorded time. A hard
        // or chill time also counts as completing the lower steps in "learn icon" and "memorize
        // icon".
        return
            UIElementID switch
            {
                "" => GraphState.ENABLED,

                "memorize label" => deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize link line" => deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.DISABLED,
                "memorize icon" => deckProgress.hardInputHighscore != -1 || deckProgress.chillInputHighscore != -1 ? GraphState.COMPLETE
                    : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize line" => deckProgress.easyInputHighscore != -1 || deckProgress.normalInputHighscore != -1 || deckProgress.hardInputHighscore != -1 || deckProgress.chillInputHighscore != -1 ? GraphState.COMPLETE
                    : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize easy line" => deckProgress.easyInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize easy button" => deckProgress.easyInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize normal line" => deckProgress.normalInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize normal button" => deckProgress.normalInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize hard line" => deckProgress.hardInputHighscore != -1 || deckProgress.chillInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize hard button" => deckProgress.hardInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,
                "memorize chill button" => deckProgress.chillInputHighscore != -1 ? GraphState.COMPLETE : deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.ENABLED : GraphState.DISABLED,

                "learn icon" => deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn line" => deckProgress.easyMatchHighscore != -1 || deckProgress.normalMatchHighscore != -1 || deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn easy line" => deckProgress.easyMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn easy button" => deckProgress.easyMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn normal line" => deckProgress.normalMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn normal button" => deckProgress.normalMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn hard line" => deckProgress.hardMatchHighscore != -1 || deckProgress.chillMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn hard button" => deckProgress.hardMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,
                "learn chill button" => deckProgress.chillMatchHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED,

                "previous deck arrow" => gm.learnDeckIndex != 0 ? GraphState.ENABLED : GraphState.INVISIBLE,
                "next deck arrow" => gm.learnDeckIndex != (gm.table.decks.Count - 1) && (deckProgress.hardInputHighscore != -1 || deckProgress.chillInputHighscore != -1) ? GraphState.ENABLED : GraphState.INVISIBLE,
                "next deck link line" => deckProgress.hardInputHighscore != -1 || deckProgress.chillInputHighscore != -1 ? GraphState.COMPLETE : GraphState.DISABLED,

                "best time button" => GraphState.ENABLED,

                "previous deck link line" => GraphState.COMPLETE,

                _ => base.GetGraphState(UIElementID),
            };
    }
    
    void RefreshAutoSkipToggleUI()
    {
        // Turned 180 degrees for AUTO and 0 for MANUAL, with the matching label shown and the
        // other one hidden.
        autoSkipToggle.transform.rotation = Quaternion.Euler(0, 0, gm.progressMode == ProgressMode.AUTO ? 180 : 0);
        autoProgressText.SetActive(gm.progressMode == ProgressMode.AUTO);
        manualProgressText.SetActive(gm.progressMode == ProgressMode.MANUAL);
    }

    public void ToggleAutoSkip()
    {
        gm.progressMode = gm.progressMode == ProgressMode.AUTO ? ProgressMode.MANUAL : ProgressMode.AUTO;
        RefreshAutoSkipToggleUI();
    }

    void RefreshErrorModeToggleUI()
    {
        // Chill mode swaps the error-mode widgets for the chill widgets; the two groups are always
        // shown exclusively.
        errorModeToggleText.text = gm.ErrorModeToString(gm.errorMode);

        foreach (GameObject go in errorModesUIElements)
            go.SetActive(gm.errorMode != ErrorMode.CHILL);

        foreach (GameObject go in chillModeUIElements)
            go.SetActive(gm.errorMode == ErrorMode.CHILL);
    }

    public void ToggleErrorMode()
    {
        // Cycles ERROR_LIMIT → TIME_PENALTY → CHILL → ERROR_LIMIT; any other value resets to
        // ERROR_LIMIT.
        gm.errorMode = gm.errorMode switch
        {
            ErrorMode.ERROR_LIMIT => ErrorMode.TIME_PENALTY,
            ErrorMode.TIME_PENALTY => ErrorMode.CHILL,
            ErrorMode.CHILL => ErrorMode.ERROR_LIMIT,
            _ => ErrorMode.ERROR_LIMIT,
        };
        RefreshErrorModeToggleUI();
    }

    public void StartMatchGame(string difficulty)
    {
        // The difficulty is stored on the GameManager before the load, so the game scene can read
        // it after it loads.
        gm.SetDifficulty(difficulty);
        gm.LoadScene(SceneState.MATCH_GAME);
    }

    public void StartInputGame(string difficulty)
    {
        gm.SetDifficulty(difficulty);
        gm.LoadScene(SceneState.INPUT_GAME);
    }

    string TimerToString(float timer)
    {
        // Covers the -1 sentinel for a missing highscore as well as zero, shown as a localised "no
        // time" text.
        if (timer <= 0) return gm.lang == Language.EN ? "No time" : "Pas de temps";
        // Minutes, whole seconds and milliseconds are truncated, not rounded. For 125.4567 this
        // gives 125.4567/60 = 2.09 → "02", 125.4567 % 60 = 5.4567 → "05", and 0.4567 × 1000 =
        // 456.7 → "456", so the result is "02m 05s 456ms".
        return
            Math.Truncate(timer / 60).ToString("00") + "m " +
            Math.Truncate(timer % 60).ToString("00") + "s " +
            Math.Truncate((timer - Math.Truncate(timer)) * 1000).ToString("000") + "ms";
    }

    protected override void Init()
    {
        learnDeck = gm.table.decks[gm.learnDeckIndex];
        deckProgress = gm.GetDeckProgress();

        deckNameText.text = learnDeck.name;

        // The deck covers count consecutive entries starting at firstIndex in the table's symbol
        // and translation lists, which are indexed in step.
        for (int i = 0; i < learnDeck.count; i++)
        {
            GameObject tileInstance = Instantiate(symbolTilePrefab, tilesParent);
            TMP_Text symbolText    = tileInstance.transform.GetChild(0).GetComponent<TMP_Text>();
            TMP_Text translateText = tileInstance.transform.GetChild(1).GetComponent<TMP_Text>();
            symbolText.text    = gm.table.symbols[learnDeck.firstIndex + i];
            // Auto-sizing is turned on only for symbols longer than one character, so single
            // glyphs keep the prefab's font size.
            symbolText.enableAutoSizing = symbolText.text.Length > 1;
            translateText.text = gm.table.translations[learnDeck.firstIndex + i];

            // Setting script here lets InitUI, which runs right after Init, pick up and initialise
            // each new tile.
            tileInstance.GetComponent<UIElement>().script = this;
        }

        learnEasyTimeText.text = TimerToString(deckProgress.easyMatchHighscore);
        learnNormalTimeText.text = TimerToString(deckProgress.normalMatchHighscore);
        learnHardTimeText.text = TimerToString(deckProgress.hardMatchHighscore);
        learnChillTimeText.text = TimerToString(deckProgress.chillMatchHighscore);

        memorizeEasyTimeText.text = TimerToString(deckProgress.easyInputHighscore);
        memorizeNormalTimeText.text = TimerToString(deckProgress.normalInputHighscore);
        memorizeHardTimeText.text = TimerToString(deckProgress.hardInputHighscore);
        memorizeChillTimeText.text = TimerToString(deckProgress.chillInputHighscore);

        // The toggles are refreshed from the GameManager's current modes, so settings carried over
        // from earlier screens show correctly.
        RefreshAutoSkipToggleUI();
        RefreshErrorModeToggleUI();
    }
}
