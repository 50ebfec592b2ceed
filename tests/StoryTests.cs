/*
 * Checks the story screens: the deck list that a table button opens, and the deck screen with its
 * symbols, times, toggles and the graph of round states. Tests change GameManager progress
 * directly and reopen a screen so it reads the new values. Deck access follows learnDeckIndex and
 * the saved highscores, and GetGraphState reports the state of a graph node by its object name.
 */
using Xunit;

public class StoryTests
{
    [Fact]
    public void DeckListLocksDecksPastTheProgressAndOpensTheOthers()
    {
        Play play = new();
        string show = play.Run("click story kanji button", "show");
        // Each tile shows its first symbol and symbol count. Later decks stay disabled, and
        // clicking one only reports that it can't be clicked.
        Assert.Contains("  symbol deck tile0: 一 | 10\n", show);
        Assert.Contains("  symbol deck tile1: 日 | 7 [disabled]\n", show);
        Assert.Equal("can't click symbol deck tile1\n", play.Run("click symbol deck tile1"));

        play.Gm.learnDeckIndex = 1;
        // GetDeckProgress fills the list up to index 1, so entry 0 exists before its hard input
        // time is set. RefreshTableProgress then recounts 10 learned symbols and 1 finished deck.
        play.Gm.GetDeckProgress();
        play.Gm.tableProgress.decksProgress[0].hardInputHighscore = 12;
        play.Gm.RefreshTableProgress();
        show = play.Run("click back button", "click story kanji button", "show");
        Assert.Contains("  symbol deck tile0: 一 | 10 [complete]\n", show);
        Assert.Contains("  symbol deck tile1: 日 | 7\n", show);
        Assert.Contains("  symbol deck tile2: 山 | 5 [disabled]\n", show);
        Assert.Contains("Kanji : 10 / 22 symboles appris, 1 / 3 decks finis", show);
        Assert.Contains("  deckNameText: Jours de la semaine\n", play.Run("click symbol deck tile1", "show"));
    }

    [Fact]
    public void DeckScreenShowsItsSymbolsTimesAndOpensRoundsAtTheirDifficulty()
    {
        Play play = new Play().OpenDeck("kanji", 1);
        string show = play.Show();
        // A symbol with several meanings lists them joined by commas.
        Assert.Contains("  symbol tile(Clone): 日 | soleil, jour\n", show);
        Assert.Contains("  learnHardTimeText: Pas de temps\n", show);
        Assert.Contains("  memorize easy button: Mémoriser - Facile [disabled]\n", show);
        Assert.Contains("  previous deck arrow\n", show);
        Assert.Contains("  next deck arrow [hidden]\n", show);

        foreach ((string button, Difficulty difficulty, string scene) in new[] { ("learn easy button", Difficulty.EASY, "GameMatch"), ("learn hard button", Difficulty.HARD, "GameMatch") })
        {
            Assert.StartsWith(scene + "\n", play.Run("click " + button, "show"));
            Assert.Equal(difficulty, play.Gm.difficulty);
            play.Run("click back button");
        }

        // 125.5 seconds shows as 02m 05s 500ms, and a hard match time unlocks the normal memorize
        // round.
        play.Gm.GetDeckProgress().hardMatchHighscore = 125.5f;
        show = play.Run("click back button", "click symbol deck tile1", "show");
        Assert.Contains("  learnHardTimeText: 02m 05s 500ms\n", show);
        Assert.Contains("  memorize normal button: Mémoriser - Normal\n", show);
        Assert.StartsWith("GameInput\n", play.Run("click memorize normal button", "show"));
        Assert.Equal(Difficulty.NORMAL, play.Gm.difficulty);
    }

    [Fact]
    public void TogglesSwitchProgressModeAndCycleErrorModes()
    {
        Play play = new Play().OpenDeck("hiragana", 0);
        // The auto toggle switches between manual and automatic progress and shows the matching
        // label.
        Assert.Contains("  manual progress text: Progression manuelle\n", play.Run("click auto skip toggle", "show"));
        Assert.Equal(ProgressMode.MANUAL, play.Gm.progressMode);
        Assert.Contains("  auto progress text: Progression automatique\n", play.Run("click auto skip toggle", "show"));

        // The error toggle cycles through time penalties, safe mode and hearts. Safe mode replaces
        // the easy learn button with a chill one, and leaving it removes the chill buttons again.
        Assert.Contains("  error mode toggle: Pénalités de temps\n", play.Run("click error mode toggle", "show"));
        string show = play.Run("click error mode toggle", "show");
        Assert.Contains("  error mode toggle: Sans échec\n", show);
        Assert.DoesNotContain("learn easy button", show);
        Assert.Contains("  learn chill button: Apprendre - Détente\n", show);
        show = play.Run("click error mode toggle", "show");
        Assert.Contains("  error mode toggle: Cœurs\n", show);
        Assert.DoesNotContain("chill button", show);
    }

    [Fact]
    public void DeckGraphFollowsTheFinishedRounds()
    {
        Play play = new Play().OpenDeck("katakana", 2);
        StoryDeck deck = Play.Find<StoryDeck>();
        DeckProgress progress = play.Gm.GetDeckProgress();
        Assert.Equal(GraphState.DISABLED, deck.GetGraphState("memorize chill button"));
        // A chill match time enables the chill memorize node and marks the hard learn line
        // complete. A chill input time completes the memorize icon.
        progress.chillMatchHighscore = 9;
        Assert.Equal(GraphState.ENABLED, deck.GetGraphState("memorize chill button"));
        Assert.Equal(GraphState.COMPLETE, deck.GetGraphState("learn hard line"));
        Assert.Equal(GraphState.ENABLED, deck.GetGraphState("learn hard button"));
        progress.chillInputHighscore = 8;
        Assert.Equal(GraphState.COMPLETE, deck.GetGraphState("memorize icon"));
        Assert.Equal(GraphState.INVISIBLE, deck.GetGraphState("next deck arrow"));
        // The next deck arrow is shown only once learnDeckIndex passes this deck.
        play.Gm.learnDeckIndex = 1;
        Assert.Equal(GraphState.ENABLED, deck.GetGraphState("next deck arrow"));
        // Hours go past 24: 93630 seconds is 26 hours and 30 seconds, so it shows as 26h0m.
        Assert.Equal("26h0m", play.Gm.FormatPlayTime(93630));
    }
}
