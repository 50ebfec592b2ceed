/*
 * Runs a typing quiz over one deck of symbols: each symbol is shown, the player types a
 * translation and presses Return, and the screen tracks progress, errors, a countdown and a best
 * time. Tick drives a PRE, GAME, PAUSE and POST state machine in which Return starts, answers,
 * resumes or continues. InitGame resets counters and the timer, StartGame shuffles the deck into a
 * queue, and NextStep pops symbols from it. Wrong answers requeue the symbol, reveal growing clues
 * and cost time or a heart. EndGame records play time and best time, then PostGame restarts,
 * raises difficulty or leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameInput : ScreenBehavior
{
    // Elements.
    public Button startButton;
    public Button postGameButton;
    public TMP_Text postGameButtonText;
    public Button pauseButton;
    public Button resumeButton;
    public Button restartButton;

    public TMP_Text timerDisplay;
    public TMP_Text progressDisplay;
    public TMP_Text bestTimeDisplay;
    public TMP_Text levelDisplay;
    public GameObject easyDifficultyDisplay;
    public GameObject normalDifficultyDisplay;
    public GameObject hardDifficultyDisplay;
    public GameObject freeModeUI;


    public GameObject heartParticlesPrefab;
    public GameObject lifesLabel;
    public GameObject[] emptyHearts;
    public GameObject[] hearts;
    /// <summary>
    /// One particle object per heart slot, allocated only in ERROR_LIMIT mode and filled on first
    /// use by RefreshErrorUI.
    /// </summary>
    private GameObject[] heartParticles;

    public GameObject[] difficultyStars;
    public GameObject normalDifficultyStar;
    public GameObject hardDifficultyStar;
    public ParticleSystem easyDifficultyParticles;
    public ParticleSystem normalDifficultyParticles;
    public ParticleSystem hardDifficultyParticles;

    public RectTransform timerCursor;
    public RectTransform todoGauge;
    public RectTransform doneGauge;
    public RectTransform timerGauge;
    public ParticleSystem timerParticles;

    public EventSystem eventSystem;
    public GameObject symbolDisplay;
    public TMP_Text symbolText;
    public TMP_InputField guess;
    public GameObject clueText;

    // Data.
    private LearnDeck learnDeck;
    private DeckProgress deckProgress;
    private DifficultySO rules;
    private GameState gameState;
    private bool win;
    /// <summary>
    /// Counts down from the deck's time budget in timed difficulties and counts up from zero in
    /// CHILL.
    /// </summary>
    private float timer;
    private bool bestTimeBeaten;
    /// <summary>
    /// Queue of absolute symbol indices still to show; NextStep pops the front and ProcessError
    /// appends requeued symbols to the back.
    /// </summary>
    private List<int> symbolOrder;
    private int errorOnDeck;
    /// <summary>
    /// Symbols answered right on a showing with no error; reaching the deck count wins.
    /// </summary>
    private int progress;
    private bool goodAnswer;
    private int symbolIndex;
    private List<string> answers;
    /// <summary>
    /// Which alternative translation the clues reveal, kept fixed across one symbol's clues.
    /// </summary>
    private int clueAnswerIndex;
    private int errorOnSymbol;

    public override void BackToMenu()
    {
        gm.LoadScene(SceneState.STORY_DECK);
    }

    public override GraphState GetGraphState(string UIElementID)
    {
        switch (UIElementID)
        {
            case "best time":
                // Before a new record the best-time label flickers; once beaten it is paused.
                return bestTimeBeaten ? GraphState.PAUSED : GraphState.FLICKERING;
            case "":
                return GraphState.ENABLED;
            default:
                break;
        }

        return base.GetGraphState(UIElementID);
    }

    /// <summary>
    /// Example: timePerInput 2.5 over an 8-symbol deck gives a 20 second budget.
    /// </summary>
    private float GetTimeForDeck() { return rules.timePerInput * learnDeck.count; }

    private float GetBestTime()
    {
        switch (gm.difficulty)
        {
            case Difficulty.EASY:
                return deckProgress.easyInputHighscore;
            case Difficulty.NORMAL:
                return deckProgress.normalInputHighscore;
            case Difficulty.HARD:
                return deckProgress.hardInputHighscore;
            case Difficulty.CHILL:
                return deckProgress.chillInputHighscore;
            default:
                throw new NotImplementedException();
        }

    }

    private string FormatTime(float time)
    {
        string timeString = "";
        // -1 is the stored value meaning no recorded time, as DeckProgress initialises every
        // highscore to it.
        if (time == -1f)
        {
            timeString = gm.lang == Language.EN ? "No time" : "Pas de temps";
        }
        else
        {
            // Minutes, seconds and milliseconds are each truncated; e.g. 75.25 gives 01:15.250.
            timeString = $"{Math.Truncate(time / 60f):00}:{Math.Truncate(time % 60f):00}.{Math.Truncate((time - Math.Truncate(time)) * 1000):000}";
        }
        return timeString;
    }

    private void PlayDifficultyParticles()
    {
        easyDifficultyParticles.Play();
        // Particles stack by tier: EASY plays one system, NORMAL two, HARD all three.
        if(gm.difficulty != Difficulty.EASY) { normalDifficultyParticles.Play(); }
        if (gm.difficulty == Difficulty.HARD) { hardDifficultyParticles.Play(); }
    }

    private void SetNewBestTime(float newBestTime)
    {
        switch (gm.difficulty)
        {
            case Difficulty.EASY:
                deckProgress.easyInputHighscore = newBestTime;
                break;
            case Difficulty.NORMAL:
                deckProgress.normalInputHighscore = newBestTime;
                break;
            case Difficulty.HARD:
                deckProgress.hardInputHighscore = newBestTime;
                break;
            case Difficulty.CHILL:
                deckProgress.chillInputHighscore = newBestTime;
                break;
            default:
                break;
        }
    }

    private void RefreshBestTime(float playTime)
    {
        float bestTime = GetBestTime();
        // A -1 best means none yet, so the first finish becomes the record; e.g. best 40 and play
        // 35 store 35, while an equal time counts as not beaten.
        float newBestTime = bestTime == -1f ? playTime : Mathf.Min(bestTime, playTime);
        bestTimeBeaten = newBestTime != bestTime;

        if(bestTimeBeaten) { SetNewBestTime(newBestTime); }
    }

    private void RefreshBestTimeLabel()
    {
        string bestTime = FormatTime(GetBestTime());
        if(bestTimeDisplay.text != bestTime) { bestTimeDisplay.text = bestTime; }
        // init comes from the base screen; the element refresh is skipped while this screen is
        // still setting up.
        if (init) { bestTimeDisplay.GetComponent<UIElement>().Refresh(); }
    }

    private void RefreshGameSpecificUI()
    {
        symbolDisplay.SetActive(gameState == GameState.GAME);
        guess.gameObject.SetActive(gameState == GameState.GAME);
        guess.interactable = gameState == GameState.GAME;
        // The clue only shows once the current symbol has had at least one wrong answer.
        clueText.SetActive(gameState == GameState.GAME && errorOnSymbol > 0);
    }

    private void RefreshGameUI()
    {
        startButton.gameObject.SetActive(gameState == GameState.PRE);

        postGameButton.gameObject.SetActive(gameState == GameState.POST);
        bool lastDeck = gm.learnDeckIndex == gm.table.decks.Count - 1;
        bool finalMode = gm.difficulty == Difficulty.HARD || gm.difficulty == Difficulty.CHILL;
        // On the final deck at HARD or CHILL there is no next step, so a win only offers going
        // back.
        if (lastDeck && finalMode)
        {
            postGameButtonText.text = gm.lang == Language.EN ? (win ? "Back" : "Restart") : (win ? "Retour" : "Recommencer");
        }
        else
        {
            // A loss always offers a restart; a win offers Next only when progress is automatic.
            postGameButtonText.text = gm.lang == Language.EN ? (win ? (gm.progressMode == ProgressMode.AUTO ? "Next" : "Back") : "Restart") : (win ? (gm.progressMode == ProgressMode.AUTO ? "Suivant" : "Retour") : "Recommencer");
        }

        pauseButton.gameObject.SetActive(gameState == GameState.GAME);
        resumeButton.gameObject.SetActive(gameState == GameState.PAUSE);
        restartButton.gameObject.SetActive(gameState == GameState.GAME || gameState == GameState.PAUSE || gameState == GameState.POST);

        todoGauge.gameObject.SetActive(gameState == GameState.GAME || gameState == GameState.PAUSE);
        doneGauge.gameObject.SetActive(gameState == GameState.GAME || gameState == GameState.PAUSE);
        timerGauge.gameObject.SetActive((gameState == GameState.GAME || gameState == GameState.PAUSE) && gm.difficulty != Difficulty.CHILL);
        timerCursor.gameObject.SetActive((gameState == GameState.GAME || gameState == GameState.PAUSE) && gm.difficulty != Difficulty.CHILL);

        if (gameState == GameState.GAME && gm.difficulty != Difficulty.CHILL) { timerParticles.Play(); }
        else { timerParticles.Stop(); }

        RefreshGameSpecificUI();
    }

    private void RefreshGameProgressUI()
    {
        progressDisplay.text = $"{progress} / {learnDeck.count}";
        // Gauge height is the done fraction of 700 units; e.g. 3 of 10 gives 210.
        doneGauge.sizeDelta = new Vector2(25, (float)progress / learnDeck.count * 700f);
    }

    private void RefreshTimerUI()
    {
        float shownTimer = Mathf.Max(0f, timer);
        timerDisplay.text = FormatTime(shownTimer);

        // CHILL counts up with no budget, so colors and gauges are left alone there.
        if(gm.difficulty == Difficulty.CHILL || !init) { return; }
        // Example with a 20 second budget: under 5 seconds the text turns red, under 10 orange,
        // otherwise the color set's secondary.
        if (timer < GetTimeForDeck() / 4f) { timerDisplay.color = Color.red; }
        else if (timer < GetTimeForDeck() / 2f) { timerDisplay.color = new Color(1f, 0.5f, 0f); }
        else { timerDisplay.color = gm.colorSet.secondary; }

        // The cursor moves from y = -425 with a full timer up to y = 275 when it runs out, while
        // the gauge below grows from 0 to 700 over the same span.
        timerCursor.anchoredPosition = new Vector2(timerCursor.anchoredPosition.x, 275f - 700f * (shownTimer / GetTimeForDeck()));
        timerGauge.sizeDelta = new Vector2(25, 700f * ((GetTimeForDeck() - shownTimer) / GetTimeForDeck()));
    }

    private void RefreshDifficultyUI()
    {
        easyDifficultyDisplay.SetActive(gm.difficulty == Difficulty.EASY);
        normalDifficultyDisplay.SetActive(gm.difficulty == Difficulty.NORMAL);
        hardDifficultyDisplay.SetActive(gm.difficulty == Difficulty.HARD);
        normalDifficultyStar.SetActive(gm.difficulty == Difficulty.NORMAL || gm.difficulty == Difficulty.HARD);
        hardDifficultyStar.SetActive(gm.difficulty == Difficulty.HARD);

        if (gm.difficulty != Difficulty.CHILL) { PlayDifficultyParticles(); }

        foreach (GameObject star in difficultyStars) { star.SetActive(gm.difficulty != Difficulty.CHILL); }

        // A new difficulty has not beaten its record yet, so the label goes back to flickering.
        bestTimeBeaten = false;
        RefreshBestTimeLabel();
    }

    private void RefreshErrorUI()
    {
        lifesLabel.SetActive(gm.errorMode == ErrorMode.ERROR_LIMIT);

        if (gm.errorMode != ErrorMode.ERROR_LIMIT)
        {
            // Five is the fixed number of heart slots these loops cover, so errorPerDeck must not
            // exceed it.
            for (int i = 0; i < 5; i++)
            {
                emptyHearts[i].SetActive(false);
                hearts[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < rules.errorPerDeck; i++)
            {
                emptyHearts[i].SetActive(true);
                hearts[i].SetActive(true);

                // Particles are created once per slot and reused on later restarts.
                if (!heartParticles[i])
                {
                    heartParticles[i] = Instantiate(heartParticlesPrefab, emptyHearts[i].transform);
                    heartParticles[i].transform.localPosition = new Vector3(0f, -20f, 0f);
                    heartParticles[i].transform.localScale = new Vector3(5f, 6f, 1f);
                    // Children are scaled down separately to offset the large scale set on their
                    // parent.
                    foreach (Transform particle in heartParticles[i].transform) { particle.localScale = new Vector3(0.05f, 0.05f, 0.1f); }

                    // Each particle UI element is pointed back at this screen, as the field's name
                    // suggests.
                    foreach (UIElement uiElement in heartParticles[i].GetComponentsInChildren<UIElement>()) { uiElement.script = this; }
                }
            }
            for (int i = rules.errorPerDeck; i < 5; i++)
            {
                emptyHearts[i].SetActive(false);
                hearts[i].SetActive(false);
            }
        }
    }

    private void RefreshAnswerUI(bool answered = true)
    {
        guess.text = "";
        // Clearing the selection first makes the following select take effect, keeping focus in
        // the input field after each answer.
        eventSystem.SetSelectedGameObject(null);
        eventSystem.SetSelectedGameObject(guess.gameObject);

        // Called with answered false on the first step, so it only clears and focuses the field.
        if (answered && !goodAnswer)
        {

            switch (errorOnSymbol)
            {
                case 1:
                case 2:
                    if (errorOnSymbol == 1)
                    {
                        clueText.SetActive(true);
                        // A random alternative is chosen once on the first error and reused for
                        // the later clues.
                        clueAnswerIndex = UnityEngine.Random.Range(0, answers.Count);
                    }

                    StringBuilder letterAnswer = new StringBuilder(answers[clueAnswerIndex]);
                    // Masking starts at index 1 after the first error and at half the length after
                    // the second; letters become underscores and other characters stay. For
                    // "water" that gives "w____", then "wa___", then the full word after the third
                    // error.
                    for (int i = errorOnSymbol == 1 ? 1 : answers[clueAnswerIndex].Length / 2; i < answers[clueAnswerIndex].Length; i++) { letterAnswer[i] = Char.IsLetter(letterAnswer[i]) ? '_' : letterAnswer[i]; }
                    gm.clue = letterAnswer.ToString();
                    clueText.GetComponent<UIElement>().Refresh();
                    break;
                case 3:
                    gm.clue = answers[clueAnswerIndex];
                    clueText.GetComponent<UIElement>().Refresh();
                    break;
                default:
                    break;
            }
        }
    }

    private void GenOrder()
    {
        symbolOrder.Clear();
        List<int> availableSymbols = new List<int>();
        // A deck is a contiguous range of table indices starting at firstIndex.
        for (int i = learnDeck.firstIndex; i < learnDeck.firstIndex + learnDeck.count; i++) { availableSymbols.Add(i); }
        while (availableSymbols.Count > 0)
        {
            // Drawing without replacement yields a random permutation; indices are unique, so
            // Remove drops exactly the drawn one.
            int newSymbol = availableSymbols[UnityEngine.Random.Range(0, availableSymbols.Count)];
            symbolOrder.Add(newSymbol);
            availableSymbols.Remove(newSymbol);
        }
    }

    private void NextStep(bool firstStep = false)
    {
        // First throws on an empty queue; the queue only empties once every symbol has passed, and
        // that ends the game before this is reached.
        symbolIndex = symbolOrder.First();
        symbolOrder.RemoveAt(0);
        // A translation may list alternatives separated by ", ", e.g. "a, b" gives two accepted
        // answers.
        answers = gm.table.translations[symbolIndex].Split(", ").ToList();
        errorOnSymbol = 0;

        clueAnswerIndex = 0;
        clueText.SetActive(false);

        symbolText.text = gm.table.symbols[symbolIndex];
        // Auto sizing is enabled only for multi-character symbols.
        symbolText.enableAutoSizing = symbolText.text.Length > 1;

        if (firstStep) { RefreshAnswerUI(false); }
    }

    private bool CheckPossibleAnswer(string answer)
    {
        if (guess.text == answer) { return true; }
        // Kana tables require an exact match; other tables accept one typo.
        if (gm.tableID == "katakana" || gm.tableID == "hiragana") { return false; }


        // Accepted typos are one extra or missing character, one wrong character, or two swapped
        // neighbours.
        int charDiff = guess.text.Length - answer.Length;
        if (charDiff == 1 || charDiff == -1)
        {
            string longAnswer = guess.text.Length > answer.Length ? guess.text : answer;
            string shortAnswer = guess.text.Length < answer.Length ? guess.text : answer;

            // Finds the first position where the strings differ, or the last position of the
            // longer one, and drops that character. E.g. answer "water", guess "watter": index 3
            // differs, and removing it gives "water".
            for (int i = 0; i < longAnswer.Length; i++)
            {
                if (i == longAnswer.Length - 1 || guess.text[i] != answer[i])
                {
                    longAnswer = longAnswer.Remove(i, 1);
                    break;
                }
            }

            return longAnswer == shortAnswer;
        }
        else if (charDiff == 0)
        {
            // Get list of differents per letter.
            List<int> differents = new List<int>();
            for (int i = 0; i < answer.Length; i++)
            {
                if (answer[i] != guess.text[i]) { differents.Add(i); }
            }


            if (differents.Count < 2) { return true; }
            else if (differents.Count > 2) { return false; }
            else
            {
                // Two differences pass only if adjacent and swapped, e.g. "wtaer" against "water".
                return differents.Count == 2 && differents[1] == differents[0] + 1 && answer[differents[0]] == guess.text[differents[1]] && answer[differents[1]] == guess.text[differents[0]];
            }
        }

        return false;
    }

    private bool CheckAnswer()
    {
        foreach (string answer in answers) { if (CheckPossibleAnswer(answer)) { return true; } }
        return false;
    }

    private bool ProcessProgress()
    {
        progress++;
        RefreshGameProgressUI();

        // Returns true when the deck is won so Tick stops handling this answer.
        if (progress == learnDeck.count)
        {
            EndGame(true);
            return true;
        }

        return false;
    }

    private bool IsAnswerPosted() { return Input.GetKeyDown(KeyCode.Return); }
    /// <summary>
    /// A symbol counts toward progress only if answered right on a showing with no error.
    /// </summary>
    private bool IsSymbolPassed() { return errorOnSymbol == 0; }
    /// <summary>
    /// A symbol is abandoned after four wrong answers; by then it is already requeued.
    /// </summary>
    private bool IsStepFinished() { return goodAnswer || errorOnSymbol == 4; }

    private bool ProcessError()
    {
        errorOnSymbol++;
        // Requeued only once per showing, on its first error, so the symbol comes back later.
        if (errorOnSymbol == 1) { symbolOrder.Add(symbolIndex); }

        errorOnDeck++;
        if(gm.errorMode == ErrorMode.TIME_PENALTY) { timer -= rules.timePenaltyPerError; }
        else if (gm.errorMode == ErrorMode.ERROR_LIMIT)
        {
            // Hearts are removed from the highest slot down; with errorPerDeck 3 the errors hide
            // slots 2, 1, then 0, and the third ends the game.
            hearts[rules.errorPerDeck - errorOnDeck].SetActive(false);
            ParticleSystem[] heartDestroyParticles = heartParticles[rules.errorPerDeck - errorOnDeck].GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in heartDestroyParticles) { particle.Play(); }
            
            if (errorOnDeck == rules.errorPerDeck)
            {
                EndGame(false);
                return true;
            }
        }

        return false;
    }

    private void OnGameComplete()
    {
        // The deck index stops at the last deck instead of moving past it.
        if (gm.learnDeckIndex != gm.table.decks.Count - 1) { gm.learnDeckIndex++; }
        BackToMenu();
    }

    private void RegisterGameVariables()
    {
    }

    private void SetGameState(GameState newState)
    {
        gameState = newState;
        RefreshGameUI();
    }

    public void InitGame(bool restart = false)
    {
        win = false;

        SetGameState(GameState.PRE);

        // A restart keeps the current rules; otherwise they are reloaded, since PostGame may have
        // changed the difficulty.
        if(!restart) { rules = gm.GetRules(); }
        errorOnDeck = 0;
        progress = 0;
        // Must follow loading rules, as the deck budget reads rules.timePerInput.
        timer = gm.difficulty == Difficulty.CHILL ? 0 : GetTimeForDeck();

        RefreshDifficultyUI();
        RefreshErrorUI();
        RefreshGameProgressUI();
        RefreshTimerUI();
    }

    public void StartGame()
    {
        SetGameState(GameState.GAME);
        // The queue must be built before NextStep pops the first symbol.
        GenOrder();
        NextStep(true);
    }

    private void UpdateGame()
    {
        timer += Time.deltaTime * (gm.difficulty == Difficulty.CHILL ? 1 : -1);
        RefreshTimerUI();

        // Only reachable in timed difficulties, where the timer falls; CHILL's timer rises from
        // zero.
        if(timer <= 0f)
        {
            EndGame(false);
            return;
        }
    }

    public void PauseGame() { SetGameState(GameState.PAUSE); }
    public void ResumeGame() { SetGameState(GameState.GAME); }

    private void EndGame(bool didWin)
    {
        win = didWin;
        SetGameState(GameState.POST);

        // Each mode recovers real elapsed time. With a 20 second budget, 8 seconds played and 2
        // errors of 3 seconds, the timer is 6, so TIME_PENALTY gives 20 - 6 - 6 = 8.
        float playTime = gm.errorMode switch
        {
            ErrorMode.ERROR_LIMIT => GetTimeForDeck() - timer,
            ErrorMode.TIME_PENALTY => GetTimeForDeck() - timer - (errorOnDeck * rules.timePenaltyPerError),
            ErrorMode.CHILL => timer,
            _ => throw new NotImplementedException()
        };
        // Totals grow on losses as well as wins.
        gm.progressV2.totalPlayTime += playTime;
        gm.progressV2.totalErrorCount += errorOnDeck;
        gm.tableProgress.totalPlayTime += playTime;
        gm.tableProgress.totalErrorCount += errorOnDeck;

        if (win)
        {
            // Best times are kept only for story decks; other deck modes leave straight after a
            // win.
            if (gm.deckMode == DeckMode.STORY)
            {
                RefreshBestTime(playTime);
                RefreshBestTimeLabel();
                gm.RefreshTableProgress();
            }
            else { BackToMenu(); }
        }
    }

    public void PostGame()
    {
        // A loss restarts the same deck with unchanged rules.
        if (!win) { InitGame(true); return; }
        if (gm.progressMode == ProgressMode.MANUAL) { BackToMenu(); return; }

        if (gm.progressMode == ProgressMode.AUTO)
        {
            // Auto mode climbs EASY, NORMAL, HARD on the same deck; finishing HARD resets to EASY
            // and moves on, while CHILL moves on directly.
            switch (gm.difficulty)
            {
                case Difficulty.EASY:
                    gm.difficulty = Difficulty.NORMAL;
                    InitGame();
                    break;
                case Difficulty.NORMAL:
                    gm.difficulty = Difficulty.HARD;
                    InitGame();
                    break;
                case Difficulty.HARD:
                    gm.difficulty = Difficulty.EASY;
                    OnGameComplete();
                    break;
                case Difficulty.CHILL:
                    OnGameComplete();
                    break;
                default:
                    break;
            }
        }
    }

    protected override void Init()
    {
        // Deck and progress come from the story table only in story mode.
        if(gm.deckMode == DeckMode.STORY)
        {
            learnDeck = gm.table.decks[gm.learnDeckIndex];
            deckProgress = gm.GetDeckProgress();
        }
        symbolOrder = new List<int>();
        // Hearts are only used in ERROR_LIMIT mode, so the particle array exists only then.
        if(gm.errorMode == ErrorMode.ERROR_LIMIT) { heartParticles = new GameObject[5]; }

        RegisterGameVariables();

        if(gm.deckMode == DeckMode.STORY) { freeModeUI.SetActive(false); }

        levelDisplay.text = learnDeck.name + " - Input";

        InitGame();
    }

    protected override void Tick()
    {
        switch (gameState)
        {
            case GameState.PRE:
                if (Input.GetKeyDown(KeyCode.Return)) { StartGame(); }
                break;
            case GameState.GAME:
                UpdateGame();

                // The timer may have ended the game in this frame.
                if(IsAnswerPosted() && gameState == GameState.GAME)
                {
                    // goodAnswer is kept so RefreshAnswerUI and IsStepFinished can read it below.
                    goodAnswer = CheckAnswer();

                    if (goodAnswer)
                    {
                        // A right answer after errors does not add progress; the requeued copy
                        // must be passed later.
                        if (IsSymbolPassed() && ProcessProgress()) { return; }
                    }
                    else
                    {
                        // Returning when the game ended skips the clue refresh and NextStep on a
                        // finished game.
                        if (ProcessError()) { return; }
                    }

                    // Runs before NextStep so the clue matches the current symbol's error count,
                    // which NextStep then resets.
                    RefreshAnswerUI();

                    if (IsStepFinished()) { NextStep(); }
                }
                break;
            case GameState.PAUSE:
                if (Input.GetKeyDown(KeyCode.Return)) { ResumeGame(); }
                break;
            case GameState.POST:
                if (Input.GetKeyDown(KeyCode.Return)) { PostGame(); }
                break;
            default:
                break;
        }
    }
}
