/*
 * Runs a timed matching round on one deck. Each step shows up to five symbols and the same items'
 * translations in shuffled order, and the player taps a symbol and a translation to place them on
 * the next free row. GrabTile taps go through ClaimLandSpot, which picks the row and raises the
 * answered flag. Tick then reads that flag in the GAME state, scores the pair, requeues wrong
 * items into symbolOrder, and calls NextStep once every visible row is filled. Play moves PRE →
 * GAME ↔ PAUSE → POST through SetGameState, which redraws the UI. EndGame adds time and error
 * totals and, on a story win, stores the best time per difficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameMatch : ScreenBehavior
{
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

    public Camera cam;
    public RectTransform canvas;
    public Transform flyCanvas;

    public GrabTile[] grabTiles; // 5 symbols and 5 translations
    public RectTransform[] landSpots; // 5 symbols and 5 translations
    /// <summary>
    /// Row i uses index 2i for its symbol spot and 2i+1 for its translation spot, the same layout
    /// as grabTiles; RegisterGameVariables builds these from landSpots.
    /// </summary>
    public LandSpot[] _landSpots;

    public RectTransform symbolDropArea;
    public RectTransform translationDropArea;

    public Image[] linkCircles;
    public RectTransform leftSeparator;
    public RectTransform rightSeparator;

    public Sprite emptyPairSprite;
    public Sprite wrongPairSprite;
    public Sprite goodPairSprite;

    private LearnDeck learnDeck;
    private DeckProgress deckProgress;
    /// <summary>
    /// Supplies time per item, penalty per error and the error limit; InitGame fetches it again
    /// except on a restart.
    /// </summary>
    private DifficultySO rules;

    // match state !
    private GameState gameState;
    private bool win;
    /// <summary>
    /// Seconds left, counting down, except in CHILL, where it starts at 0 and counts up; time
    /// penalties can push it below zero.
    /// </summary>
    private float timer;
    private bool bestTimeBeaten;

    /// <summary>
    /// Queue of table indices still to be shown: NextStep takes from the front and ProcessError
    /// appends missed indices to the end, without duplicates.
    /// </summary>
    private List<int> symbolOrder;
    private int errorOnDeck;
    /// <summary>
    /// Items matched correctly while not requeued; the game is won when this reaches
    /// learnDeck.count.
    /// </summary>
    private int progress;
    private bool goodAnswer;

    // step variables
    private int nbPair;
    /// <summary>
    /// Row last chosen by ClaimLandSpot; GetAnswerID and RefreshAnswerUI read it.
    /// </summary>
    private int answerPair;
    /// <summary>
    /// Raised when a claim completes a row and cleared by IsAnswerPosted, so each pair is scored
    /// once.
    /// </summary>
    private bool answered;

    /// <summary>
    /// Finds the first visible row whose spot on the tapped side is empty and returns it, or
    /// returns null when that side is full. If the row's other spot is already filled, this claim
    /// completes a pair: answered is raised and every unplaced tile is unlocked. Otherwise the
    /// unplaced tiles on the tapped side are locked, so the next tap must come from the other side.
    /// Example: a symbol tap fills row 0 and locks the symbols; a translation tap then finds row
    /// 0's translation spot empty with its symbol spot filled, so row 0 is answered.
    /// </summary>
    public LandSpot ClaimLandSpot(bool symbol)
    {
        for (int i = 0; i < nbPair; i++)
        {
            LandSpot landSpot = _landSpots[i * 2 + (symbol ? 0 : 1)];
            if (!landSpot.landedGrabTile)
            {
                answered = _landSpots[i * 2].landedGrabTile || _landSpots[i * 2 + 1].landedGrabTile;
                answerPair = i;

                if (answered)
                {
                    for (int j = 0; j < nbPair; j++)
                    {
                        if (grabTiles[j * 2].landSpot == null)
                        {
                            grabTiles[j * 2].SetLock(false);
                        }
                        if (grabTiles[j * 2 + 1].landSpot == null)
                        {
                            grabTiles[j * 2 + 1].SetLock(false);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < nbPair; j++)
                    {
                        if (grabTiles[j * 2 + (symbol ? 0 : 1)].landSpot == null)
                        {
                            grabTiles[j * 2 + (symbol ? 0 : 1)].SetLock(true);
                        }
                    }
                }
                return landSpot;
            }
        }
        return null;
    }

    public int GetAnswerID(bool symbol)
    {
        // Reads the ID of the tile on the answered row's symbol spot (true) or translation spot
        // (false); expects that spot to hold a tile.
        return _landSpots[answerPair * 2 + (symbol ? 0 : 1)].landedGrabTile.ID;
    }

    public override void BackToMenu()
    {
        // Returns to the story deck screen; EndGame also uses this after a win outside story mode.
        gm.LoadScene(SceneState.STORY_DECK);
    }

    public override GraphState GetGraphState(string UIElementID)
    {
        // IDs end with a single-digit row number, so "symbol grab tile 3" reads grabTiles[6]. An
        // unlocked tile is ENABLED, a locked tile that is not placed is DISABLED, and a placed
        // tile is COMPLETE.
        if (UIElementID.StartsWith("symbol grab tile "))
        {
            if (!grabTiles[int.Parse(UIElementID.Last().ToString()) * 2].locked)
            {
                return GraphState.ENABLED;
            }
            if (grabTiles[int.Parse(UIElementID.Last().ToString()) * 2].landSpot == null)
            {
                return GraphState.DISABLED;
            }
            return GraphState.COMPLETE;
        }

        if (UIElementID.StartsWith("translation grab tile "))
        {
            // Same rule for the row's translation tile, at the odd index.
            if (!grabTiles[int.Parse(UIElementID.Last().ToString()) * 2 + 1].locked)
            {
                return GraphState.ENABLED;
            }
            if (grabTiles[int.Parse(UIElementID.Last().ToString()) * 2 + 1].landSpot == null)
            {
                return GraphState.DISABLED;
            }
            return GraphState.COMPLETE;
        }

        if (UIElementID.StartsWith("link circle "))
        {
            // A row's circle reads COMPLETE once its symbol spot holds a locked tile.
            LandSpot landSpot = _landSpots[int.Parse(UIElementID.Last().ToString()) * 2];
            if (landSpot.landedGrabTile && landSpot.landedGrabTile.locked)
            {
                return GraphState.COMPLETE;
            }
            return GraphState.ENABLED;
        }

        if (UIElementID == "best time")
        {
            // Highlighted only after RefreshBestTime recorded a new best in the current game.
            return bestTimeBeaten ? GraphState.COMPLETE : GraphState.ENABLED;
        }

        return base.GetGraphState(UIElementID);
    }

    // game rules !
    private float GetTimeForDeck()
    {
        // Round time scales with deck size: 3 seconds per item on a 10-item deck gives 30 seconds.
        return rules.timePerMatch * learnDeck.count;
    }

    private float GetBestTime()
    {
        // A value of -1 in these fields means no time is recorded yet; FormatTime and
        // RefreshBestTime treat it that way. Any other difficulty throws.
        return gm.difficulty switch
        {
            Difficulty.EASY => deckProgress.easyMatchHighscore,
            Difficulty.NORMAL => deckProgress.normalMatchHighscore,
            Difficulty.HARD => deckProgress.hardMatchHighscore,
            Difficulty.CHILL => deckProgress.chillMatchHighscore,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Renders minutes:seconds.milliseconds, so 75.25 gives 01:15.250; the -1 marker becomes
    /// localized text.
    /// </summary>
    private string FormatTime(float time)
    {
        if (time == -1)
        {
            return gm.lang == Language.EN ? "No time" : "Pas de temps";
        }
        return Math.Truncate(time / 60).ToString("00") + ":" + Math.Truncate(time % 60).ToString("00") + "." + Math.Truncate((time - Math.Truncate(time)) * 1000).ToString("000");
    }

    private void PlayDifficultyParticles()
    {
        // Effects stack: EASY plays one, NORMAL plays two, and HARD plays all three, matching the
        // stars shown.
        easyDifficultyParticles.Play();
        if (gm.difficulty is Difficulty.NORMAL or Difficulty.HARD)
        {
            normalDifficultyParticles.Play();
        }
        if (gm.difficulty == Difficulty.HARD)
        {
            hardDifficultyParticles.Play();
        }
    }

    private void SetNewBestTime(float newBestTime)
    {
        // A difficulty outside these cases leaves every record untouched.
        switch (gm.difficulty)
        {
            case Difficulty.EASY:
                deckProgress.easyMatchHighscore = newBestTime;
                break;
            case Difficulty.NORMAL:
                deckProgress.normalMatchHighscore = newBestTime;
                break;
            case Difficulty.HARD:
                deckProgress.hardMatchHighscore = newBestTime;
                break;
            case Difficulty.CHILL:
                deckProgress.chillMatchHighscore = newBestTime;
                break;
        }
    }

    private void RefreshBestTime(float playTime)
    {
        float oldBestTime = GetBestTime();
        // With no record (-1), any finish counts; otherwise the lower value is kept. Example: a
        // record of 30 and a finish of 25 give 25 and set bestTimeBeaten; a finish of 35 or 30
        // keeps 30 and leaves the flag false.
        float newBestTime = oldBestTime == -1 ? playTime : Mathf.Min(oldBestTime, playTime);
        bestTimeBeaten = newBestTime != oldBestTime;
        if (bestTimeBeaten)
        {
            SetNewBestTime(newBestTime);
        }
    }

    // game UI !
    private void RefreshBestTimeLabel()
    {
        string newText = FormatTime(GetBestTime());
        if (bestTimeDisplay.text != newText)
        {
            bestTimeDisplay.text = newText;
        }
        // The UIElement refresh is skipped while init is false.
        if (init)
        {
            bestTimeDisplay.GetComponent<UIElement>().Refresh();
        }
    }

    private void RefreshGameSpecificUI()
    {
        // Shows the step's rows in GAME. StartGame calls NextStep after SetGameState, so the per-row
        // visibility set there takes effect.
        for (int i = 0; i < 5; i++)
        {
            landSpots[i * 2].gameObject.SetActive(gameState is GameState.GAME && i < nbPair);
            landSpots[i * 2 + 1].gameObject.SetActive(gameState is GameState.GAME && i < nbPair);
            grabTiles[i * 2].gameObject.SetActive(gameState is GameState.GAME && i < nbPair);
            grabTiles[i * 2 + 1].gameObject.SetActive(gameState is GameState.GAME && i < nbPair);
            linkCircles[i].gameObject.SetActive(gameState is GameState.GAME && i < nbPair);
        }
        // Separators show during GAME whatever the row count.
        leftSeparator.gameObject.SetActive(gameState is GameState.GAME);
        rightSeparator.gameObject.SetActive(gameState is GameState.GAME);
    }

    private void RefreshGameUI()
    {
        startButton.gameObject.SetActive(gameState is GameState.PRE);

        postGameButton.gameObject.SetActive(gameState is GameState.POST);
        if (gm.lang == Language.EN)
        {
            // Label follows PostGame: a win moves to the next difficulty under AUTO progress and
            // goes back to the menu otherwise; a loss restarts.
            postGameButtonText.text = win ? (gm.progressMode == ProgressMode.AUTO ? "Next" : "Back") : "Restart";
        }
        else
        {
            postGameButtonText.text = win ? (gm.progressMode == ProgressMode.AUTO ? "Suivant" : "Retour") : "Recommencer";
        }

        pauseButton.gameObject.SetActive(gameState is GameState.GAME);
        resumeButton.gameObject.SetActive(gameState is GameState.PAUSE);
        restartButton.gameObject.SetActive(gameState is GameState.GAME or GameState.PAUSE or GameState.POST);

        todoGauge.gameObject.SetActive(gameState is GameState.GAME or GameState.PAUSE);

        doneGauge.gameObject.SetActive(gameState is GameState.GAME or GameState.PAUSE);

        // Timer gauge and cursor are hidden in CHILL, where the timer counts up with no limit.
        timerGauge.gameObject.SetActive(gameState is GameState.GAME or GameState.PAUSE && gm.difficulty != Difficulty.CHILL);

        timerCursor.gameObject.SetActive(gameState is GameState.GAME or GameState.PAUSE && gm.difficulty != Difficulty.CHILL);

        // Particles run only while the timer is live, so pausing stops them.
        if (gameState is GameState.GAME && gm.difficulty != Difficulty.CHILL)
        {
            timerParticles.Play();
        }
        else
        {
            timerParticles.Stop();
        }

        RefreshGameSpecificUI();
    }

    private void RefreshGameProgressUI()
    {
        progressDisplay.text = progress.ToString() + " / " + learnDeck.count.ToString();
        // Gauge height is the done fraction of 700 units: 3 of 10 items gives 210.
        doneGauge.sizeDelta = new Vector2(25, ((float)progress / learnDeck.count) * 700);
    }

    private void RefreshTimerUI()
    {
        // Time penalties can push timer below zero; the display shows 0 instead.
        float positiveTimer = Mathf.Max(0, timer);
        timerDisplay.text = FormatTime(positiveTimer);
        if (gm.difficulty != Difficulty.CHILL && init)
        {
            // Colour warns by remaining fraction: with 40 seconds in total, under 10 is red, under
            // 20 is orange, and anything else uses the theme colour.
            if (timer < GetTimeForDeck() / 4)
            {
                timerDisplay.color = Color.red;
            }
            else if (timer < GetTimeForDeck() / 2)
            {
                timerDisplay.color = new Color(1f, 0.5f, 0f);
            }
            else
            {
                timerDisplay.color = gm.colorSet.secondary;
            }

            // Cursor y runs from 275 - 700 = -425 at full time up to 275 at zero; with 30 of 40
            // seconds left it sits at 275 - 525 = -250.
            timerCursor.anchoredPosition = new Vector2(
                timerCursor.anchoredPosition.x,
                275 - 700 * (positiveTimer / GetTimeForDeck()));

            // Gauge grows with elapsed time over the same 700-unit range: 10 of 40 seconds spent
            // gives 175.
            timerGauge.sizeDelta = new Vector2(25, 700 * ((GetTimeForDeck() - positiveTimer) / GetTimeForDeck()));
        }
    }

    private void RefreshDifficultyUI()
    {
        easyDifficultyDisplay.SetActive(gm.difficulty == Difficulty.EASY);
        normalDifficultyDisplay.SetActive(gm.difficulty == Difficulty.NORMAL);
        hardDifficultyDisplay.SetActive(gm.difficulty == Difficulty.HARD);

        normalDifficultyStar.SetActive(gm.difficulty is Difficulty.NORMAL or Difficulty.HARD);
        hardDifficultyStar.SetActive(gm.difficulty == Difficulty.HARD);
        if (gm.difficulty != Difficulty.CHILL)
        {
            PlayDifficultyParticles();
        }

        foreach (GameObject star in difficultyStars)
        {
            star.SetActive(gm.difficulty != Difficulty.CHILL);
        }

        // Cleared here so a previous game's record does not keep the best time label highlighted.
        bestTimeBeaten = false;
        RefreshBestTimeLabel();
    }

    private void RefreshErrorUI()
    {
        lifesLabel.SetActive(gm.errorMode == ErrorMode.ERROR_LIMIT);
        // Outside ERROR_LIMIT every heart is hidden, and heartParticles, which Init allocates only
        // in that mode, is left alone.
        if (gm.errorMode != ErrorMode.ERROR_LIMIT)
        {
            for (int i = 0; i < 5; i++)
            {
                emptyHearts[i].SetActive(false);
                hearts[i].SetActive(false);
            }

            return;
        }

        // Shows one heart per allowed error, for errorPerDeck up to the 5 slots of heartParticles.
        for (int i = 0; i < rules.errorPerDeck; i++)
        {
            emptyHearts[i].SetActive(true);
            hearts[i].SetActive(true);
            // Each heart's particle object is created once and kept for later games; its
            // UIElements point at this screen so they take their graph state from it.
            if (!heartParticles[i])
            {
                heartParticles[i] = Instantiate(heartParticlesPrefab, emptyHearts[i].transform);
                heartParticles[i].transform.localPosition = new Vector3(0, -20, 0);
                heartParticles[i].transform.localScale = new Vector3(5, 6, 1);
                foreach (Transform particle in heartParticles[i].transform)
                {
                    particle.localScale = new Vector3(.05f, .05f, .1f);
                }
                foreach (UIElement uiElement in heartParticles[i].GetComponentsInChildren<UIElement>())
                {
                    uiElement.script = this;
                }
            }
        }
        // Hearts past the limit stay hidden.
        for (int i = rules.errorPerDeck; i < 5; i++)
        {
            emptyHearts[i].SetActive(false);
            hearts[i].SetActive(false);
        }
    }

    private void RefreshAnswerUI(bool answered = true)
    {
        if (!answered)
        {
            return;
        }

        // A correct pair whose symbol is not waiting in symbolOrder gets the good sprite; a wrong
        // pair, whose IDs ProcessError just requeued, gets the wrong one.
        linkCircles[answerPair].sprite = IsSymbolPassed() ? goodPairSprite : wrongPairSprite;

        // On a wrong answer, the translation tile whose ID matches the row's symbol moves onto the
        // row's translation spot. SetLandSpot sends the wrongly placed tile back to its start,
        // unlocked, so the row ends up showing the correct pair.
        if (!goodAnswer)
        {
            for (int i = 0; i < nbPair; i++)
            {
                GrabTile grabTile = grabTiles[i * 2 + 1];
                if (grabTile.ID == GetAnswerID(true))
                {
                    grabTile.SetLandSpot(_landSpots[answerPair * 2 + 1]);
                    break;
                }
            }
        }
    }

    // step logic !
    private void GenOrder()
    {
        // Fills symbolOrder with this deck's table indices, firstIndex to firstIndex + count - 1,
        // in random order by drawing and removing one at a time.
        symbolOrder.Clear();

        List<int> symbols = new();
        for (int i = learnDeck.firstIndex; i < learnDeck.firstIndex + learnDeck.count; i++)
        {
            symbols.Add(i);
        }

        while (symbols.Count > 0)
        {
            int i = symbols[UnityEngine.Random.Range(0, symbols.Count)];
            symbolOrder.Add(i);
            symbols.Remove(i);
        }
    }

    private void NextStep(bool firstStep = false)
    {
        // Steps take up to five items: with 12 queued and no errors, they come as 5, 5 and 2.
        nbPair = Mathf.Min(symbolOrder.Count, 5);

        for (int i = 0; i < 5; i++)
        {
            landSpots[i * 2].gameObject.SetActive(i < nbPair);
            landSpots[i * 2 + 1].gameObject.SetActive(i < nbPair);
            grabTiles[i * 2].gameObject.SetActive(i < nbPair);
            // Every tile is unplaced and unlocked before the new step.
            grabTiles[i * 2].HardResetPos();
            grabTiles[i * 2 + 1].gameObject.SetActive(i < nbPair);
            grabTiles[i * 2 + 1].HardResetPos();
        }

        for (int i = 0; i < 5; i++)
        {
            linkCircles[i].gameObject.SetActive(i < nbPair);
            // Empty sprites mark rows as unanswered for IsStepFinished.
            linkCircles[i].sprite = emptyPairSprite;
        }

        List<int> symbols = new();
        List<int> copy = new();
        List<int> translations = new();

        for (int i = 0; i < nbPair; i++)
        {
            // Items leave the queue here; only ProcessError puts them back.
            int index = symbolOrder.First();
            symbolOrder.RemoveAt(0);

            symbols.Add(index);
            copy.Add(index);
        }

        // Translations are the same indices shuffled, so each step holds the matching translation
        // of every symbol shown.
        while (copy.Count > 0)
        {
            int i = copy[UnityEngine.Random.Range(0, copy.Count)];
            translations.Add(i);
            copy.Remove(i);
        }

        for (int i = 0; i < nbPair; i++)
        {
            int symbol = symbols[i];
            int translation = translations[i];

            grabTiles[i * 2].text.text = gm.table.symbols[symbol];
            // Auto-sizing applies only to symbols longer than one character.
            grabTiles[i * 2].text.enableAutoSizing = grabTiles[i * 2].text.text.Length > 1;
            // Both tiles carry table indices as ID, so CheckAnswer matches a pair by equal IDs.
            grabTiles[i * 2].ID = symbol;
            grabTiles[i * 2 + 1].text.text = gm.table.translations[translation];
            grabTiles[i * 2 + 1].ID = translation;
        }
    }

    private bool CheckAnswer()
    {
        return GetAnswerID(true) == GetAnswerID(false);
    }

    /// <summary>
    /// Counts one item and ends the game as a win once every item in the deck is matched; true
    /// tells Tick to stop.
    /// </summary>
    private bool ProcessProgress()
    {
        progress++;

        RefreshGameProgressUI();

        if (progress == learnDeck.count)
        {
            EndGame(true);
            return true;
        }

        return false;
    }

    private bool IsAnswerPosted()
    {
        // Consumes the flag so each completed row is scored only once.
        if (answered)
        {
            answered = false;
            return true;
        }

        return false;
    }

    private bool IsSymbolPassed()
    {
        // A matched symbol counts only if it is not queued again, that is, if it was not part of
        // an error earlier in this step.
        return !symbolOrder.Contains(GetAnswerID(true));
    }

    private bool IsStepFinished()
    {
        // The step is done when no visible row still has the empty sprite.
        for (int i = 0; i < nbPair; i++)
        {
            if (linkCircles[i].sprite == emptyPairSprite)
            {
                return false;
            }
        }

        return true;
    }

    private bool ProcessError()
    {
        // The symbol and the wrongly chosen translation are both requeued, each at most once, so
        // they come back in a later step.
        if (!symbolOrder.Contains(GetAnswerID(true)))
        {
            symbolOrder.Add(GetAnswerID(true));
        }
        if (!symbolOrder.Contains(GetAnswerID(false)))
        {
            symbolOrder.Add(GetAnswerID(false));
        }

        errorOnDeck++;

        if (gm.errorMode == ErrorMode.TIME_PENALTY)
        {
            // The penalty cuts the remaining time directly; if that reaches zero, UpdateGame ends
            // the game as a loss.
            timer -= rules.timePenaltyPerError;
        }
        else if (gm.errorMode == ErrorMode.ERROR_LIMIT)
        {
            // Hearts are lost from the highest index down: with 3 allowed errors, the first error
            // hides heart 2, and the third hides heart 0 and ends the game.
            hearts[rules.errorPerDeck - errorOnDeck].SetActive(false);
            foreach (ParticleSystem particles in heartParticles[rules.errorPerDeck - errorOnDeck].GetComponentsInChildren<ParticleSystem>())
            {
                particles.Play();
            }

            if (errorOnDeck == rules.errorPerDeck)
            {
                EndGame(false);
                return true;
            }
        }

        return false;
    }

    // game states !
    private void OnGameComplete()
    {
        gm.LoadScene(SceneState.INPUT_GAME);
    }

    // init logic !
    private void RegisterGameVariables()
    {
        // Wraps the ten scene rects in LandSpot objects with the same even/odd layout;
        // ClaimLandSpot and GetAnswerID read them.
        _landSpots = new LandSpot[10];
        for (int i = 0; i < 10; i++)
        {
            _landSpots[i] = new LandSpot();
            _landSpots[i].rectTransform = landSpots[i];
        }
    }

    // game logic !
    private void SetGameState(GameState newState)
    {
        // Every state change redraws the visibility of buttons, gauges and rows.
        gameState = newState;
        RefreshGameUI();
    }

    /// <summary>
    /// Resets a match to PRE. A restart keeps the current rules, while other calls fetch them
    /// again, for example after PostGame changes the difficulty.
    /// </summary>
    public void InitGame(bool restart = false)
    {
        win = false;

        SetGameState(GameState.PRE);

        if (!restart)
        {
            // Rules must be in place before GetTimeForDeck and RefreshErrorUI below.
            rules = gm.GetRules();
        }

        errorOnDeck = 0;
        progress = 0;
        // CHILL counts up from 0; other difficulties count down from the whole deck's time.
        timer = gm.difficulty == Difficulty.CHILL ? 0 : GetTimeForDeck();

        RefreshDifficultyUI();
        RefreshErrorUI();
        RefreshGameProgressUI();
        RefreshTimerUI();
    }

    public void StartGame()
    {
        // Rows are filled from the queue, so GenOrder must run before NextStep.
        SetGameState(GameState.GAME);

        GenOrder();
        NextStep(firstStep: true);
    }

    private void UpdateGame()
    {
        // Only called in GAME, so pausing freezes the timer.
        timer += Time.deltaTime * (gm.difficulty == Difficulty.CHILL ? 1 : -1);
        RefreshTimerUI();
        // Running out of time is a loss.
        if (timer <= 0)
        {
            EndGame(false);
            return;
        }
    }

    public void PauseGame()
    {
        SetGameState(GameState.PAUSE);
    }

    public void ResumeGame()
    {
        SetGameState(GameState.GAME);
    }

    private void EndGame(bool didWin)
    {
        win = didWin;

        SetGameState(GameState.POST);

        // Converts timer into time played. With a countdown, elapsed time is total minus
        // remaining, and TIME_PENALTY also takes off the penalties that cut the timer. Example: 40
        // s in total, 2 errors at 3 s and 10 s left give 40 - 10 - 6 = 24 s. In CHILL the timer
        // already holds the elapsed time.
        float finalTime = gm.errorMode switch
        {
            ErrorMode.ERROR_LIMIT => (GetTimeForDeck() - timer),
            ErrorMode.TIME_PENALTY => (GetTimeForDeck() - timer - errorOnDeck * rules.timePenaltyPerError),
            ErrorMode.CHILL => (timer),
            _ => throw new ArgumentOutOfRangeException()
        };
        // Play time and errors are added to the global and table totals on wins and losses alike.
        gm.progressV2.totalPlayTime += finalTime;
        gm.progressV2.totalErrorCount += errorOnDeck;
        gm.tableProgress.totalPlayTime += finalTime;
        gm.tableProgress.totalErrorCount += errorOnDeck;

        if (win)
        {
            // Best times are kept only for story decks. Other decks return to the menu on a win.
            if (gm.deckMode == DeckMode.STORY)
            {
                RefreshBestTime(finalTime);
                RefreshBestTimeLabel();

                gm.RefreshTableProgress();
            }
            else
            {
                BackToMenu();
            }
        }
    }

    public void PostGame()
    {
        // A loss replays the same difficulty with the same rules.
        if (!win)
        {
            InitGame(restart: true);
        }
        else
        {
            if (gm.progressMode == ProgressMode.MANUAL)
            {
                BackToMenu();
                return;
            }
            if (gm.progressMode == ProgressMode.AUTO)
            {
                // AUTO climbs EASY → NORMAL → HARD, fetching rules again through InitGame. After
                // HARD, the difficulty goes back to EASY and the input game scene loads; CHILL
                // goes straight there.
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
                }
            }
        }
    }

    // main behavior !
    protected override void Init()
    {

        // The deck and its progress record come from the manager only in story mode.
        if (gm.deckMode == DeckMode.STORY)
        {
            learnDeck = gm.table.decks[gm.learnDeckIndex];
            deckProgress = gm.GetDeckProgress();
        }

        symbolOrder = new();
        if (gm.errorMode == ErrorMode.ERROR_LIMIT)
        {
            // Heart particle slots exist only when errors are limited.
            heartParticles = new GameObject[5];
        }

        // Land spots are wrapped before InitGame so the rows exist when play starts.
        RegisterGameVariables();

        if (gm.deckMode == DeckMode.STORY)
        {
            freeModeUI.SetActive(false);
        }

        levelDisplay.text = learnDeck.name + " - Match";

        InitGame();
    }

    protected override void Tick()
    {
        switch (gameState)
        {
            case GameState.PRE:
                // Return acts as the on-screen button of each state.
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    StartGame();
                    break;
                }
                break;
            case GameState.GAME:
                UpdateGame();
                // The timer may have ended the game in this frame.
                if (IsAnswerPosted() && gameState is GameState.GAME)
                {
                    // A correct pair adds progress only if its symbol is not requeued; a wrong one
                    // is requeued and may end the game. Returning after a game end skips the rest
                    // of the step handling.
                    goodAnswer = CheckAnswer();
                    if (goodAnswer)
                    {
                        if (IsSymbolPassed())
                        {
                            if (ProcessProgress())
                            {
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (ProcessError())
                        {
                            return;
                        }
                    }

                    // The row's circle updates before the step check, since IsStepFinished looks
                    // for empty circles.
                    RefreshAnswerUI(true);

                    if (IsStepFinished())
                    {
                        // A full step loads the next batch right away.
                        NextStep();
                        break;
                    }
                }
                break;
            case GameState.PAUSE:
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    ResumeGame();
                    break;
                }
                break;
            case GameState.POST:
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    PostGame();
                }
                break;
        }
    }
}
