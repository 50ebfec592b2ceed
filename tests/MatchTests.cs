/*
 * Plays the pairing round (GameMatch), where symbol tiles are joined to translation tiles against
 * a timer, with hearts or time penalties for errors. Start opens a deck, clicks a difficulty and
 * sends Return. WinMatch and PairOne come from the harness. WrongPair finds tile indices for a
 * deliberate mistake. The tests check the timer text, hearts, the progress gauge and the
 * highscores and totals saved once a round ends.
 */
using System;
using System.Linq;
using Xunit;

public class MatchTests
{
    static Play Start(string table, int deck, string button)
    {
        Play play = new Play().OpenDeck(table, deck);
        play.Run("click " + button, "key Return");
        return play;
    }

    /// <summary>
    /// Returns indices into grabTiles: the first shown symbol tile not yet landed, and the first
    /// shown, unlanded translation tile whose ID differs from that symbol's. FindIndex gives -1
    /// when no tile fits.
    /// </summary>
    static (int symbol, int translation) WrongPair(GameMatch match)
    {
        int symbol = Array.FindIndex(match.grabTiles, t => t.symbol && t.gameObject.activeSelf && t.landSpot == null);
        int translation = Array.FindIndex(match.grabTiles, t => !t.symbol && t.gameObject.activeSelf && t.landSpot == null && t.ID != match.grabTiles[symbol].ID);
        return (symbol, translation);
    }

    [Fact]
    public void AWonRoundRecordsItsBestTimeAndTotals()
    {
        Play play = Start("hiragana", 0, "learn easy button");
        // Easy gives 40 seconds, counting down.
        Assert.Contains("  timerDisplay: 00:40.000\n", play.Show());
        play.WinMatch();

        string show = play.Show();
        Assert.Contains("  progressDisplay: 5 / 5\n", show);
        Assert.Contains("  postGameButton: Suivant\n", show);
        float best = play.Gm.GetDeckProgress().easyMatchHighscore;
        Assert.InRange(best, 0.01f, 1f);
        // A best time from a won match is drawn with the complete marker.
        Assert.Contains($"  best time: 00:00.{(int)(best * 1000):000} [complete]\n", show);
        Assert.Equal(best, play.Gm.tableProgress.totalPlayTime, 3);
        Assert.Equal(best, play.Gm.progressV2.totalPlayTime, 3);
    }

    [Fact]
    public void AWrongPairIsCorrectedAndBothSymbolsComeBack()
    {
        Play play = Start("hiragana", 0, "learn easy button");
        GameMatch match = Play.Find<GameMatch>();
        (int symbol, int wrong) = WrongPair(match);
        // Both IDs are kept because the tile indices no longer point at the same pairs after the
        // mistake.
        int symbolId = match.grabTiles[symbol].ID, wrongId = match.grabTiles[wrong].ID;
        // The second translation is locked out until a symbol completes the pair.
        Assert.Equal("", play.Run($"tap {wrong}", $"tap {(wrong == 1 ? 3 : 1)}", $"tap {symbol}"));

        string show = play.Show();
        Assert.Contains("  link circle 0 [wrongPairSprite]\n", show);
        Assert.DoesNotContain("  heart 4\n", show);
        Assert.Contains("  heart 3\n", show);
        // After a wrong pair, the symbol's true translation is placed on land spot 1 and the wrong
        // translation goes back unlanded.
        Assert.Same(match._landSpots[1], match.grabTiles.Single(t => !t.symbol && t.ID == symbolId).landSpot);
        Assert.Null(match.grabTiles[wrong].landSpot);

        // Ten tiles are five pairs. Pairing goes on until one pair is taken off, and progress
        // reads 3 / 5 because the two mistaken symbols stay out.
        while (match.grabTiles.Count(t => t.gameObject.activeSelf) == 10)
            play.PairOne();
        Assert.Equal("  progressDisplay: 3 / 5", play.Show().Split('\n').Single(l => l.Contains("progressDisplay")));
        Assert.Equal(420, match.doneGauge.sizeDelta.y, 3);
        // The short last step keeps its unused rows hidden after a pause.
        play.Run("click pauseButton", "click resumeButton");
        Assert.Equal(new[] { symbolId, wrongId }.OrderBy(i => i), match.grabTiles.Where(t => t.symbol && t.gameObject.activeSelf).Select(t => t.ID).OrderBy(i => i));
    }

    [Fact]
    public void TheLastHeartEndsTheRoundAndRestartKeepsTheRules()
    {
        // Hard starts with a single heart, so one wrong pair ends the round. It records one error
        // and leaves the highscore at -1.
        Play play = Start("katakana", 0, "learn hard button");
        Assert.Contains("  heart 0\n", play.Show());
        (int symbol, int wrong) = WrongPair(Play.Find<GameMatch>());
        string show = play.Run($"tap {symbol}", $"tap {wrong}", "show");
        Assert.Contains("  postGameButton: Recommencer\n", show);
        Assert.DoesNotContain("  heart 0\n", show);
        Assert.Equal(1, play.Gm.tableProgress.totalErrorCount);
        Assert.Equal(-1, play.Gm.GetDeckProgress().hardMatchHighscore);

        // A restart keeps HARD, with one heart and 20 seconds.
        show = play.Run("click postGameButton", "show");
        Assert.Contains("  heart 0\n", show);
        Assert.Contains("  timerDisplay: 00:20.000\n", show);
        Assert.Equal(Difficulty.HARD, play.Gm.difficulty);
    }

    [Fact]
    public void TimePenaltiesShortenTheTimerButNotTheRecordedTime()
    {
        Play play = new Play().OpenDeck("hiragana", 0);
        // One click on the error toggle selects time penalties. Easy costs 2 seconds, per
        // $easyTimePenalty in MenuTests, so 40 - 2 - 0.02 shows as 00:37.9... and no hearts are
        // drawn.
        play.Run("click error mode toggle", "click learn easy button", "key Return");
        (int symbol, int wrong) = WrongPair(Play.Find<GameMatch>());
        Assert.Contains("  timerDisplay: 00:37.9", play.Run($"tap {symbol}", $"tap {wrong}", "wait 0.02", "show"));
        Assert.DoesNotContain("heart", play.Show());
        play.WinMatch();

        // The saved time leaves the penalty out, so it stays under a second.
        float best = play.Gm.GetDeckProgress().easyMatchHighscore;
        Assert.InRange(best, 0.01f, 1f);
        Assert.Equal(best, play.Gm.tableProgress.totalPlayTime, 3);
    }

    [Fact]
    public void TheRoundIsLostAtZeroTimeAndPauseHoldsTheTimer()
    {
        Play play = Start("hiragana", 0, "learn easy button");
        // Five seconds while paused take nothing off the timer, and Return resumes it at
        // 00:40.000.
        play.Run("click pauseButton", "wait 5");
        Assert.Contains("  resumeButton\n", play.Show());
        Assert.Contains("  timerDisplay: 00:40.000\n", play.Run("key Return", "show"));

        TMPro.TMP_Text timer = Play.Find<GameMatch>().timerDisplay;
        // After 25 seconds (15 left) the timer turns orange, and after 31 (9 left) red.
        play.Run("wait 25");
        Assert.Equal(new UnityEngine.Color(1f, 0.5f, 0f), timer.color);
        play.Run("wait 6");
        Assert.Equal(UnityEngine.Color.red, timer.color);
        // At zero the round is lost. All 40 seconds still count as play time, but no highscore is
        // kept.
        string show = play.Run("wait 10", "show");
        Assert.Contains("  timerDisplay: 00:00.000\n", show);
        Assert.Contains("  postGameButton: Recommencer\n", show);
        Assert.Equal(40, play.Gm.tableProgress.totalPlayTime, 1);
        Assert.Equal(-1, play.Gm.GetDeckProgress().easyMatchHighscore);
    }

    [Fact]
    public void ABestTimeIsKeptUnlessStrictlyBeaten()
    {
        Play play = Start("hiragana", 1, "learn easy button");
        DeckProgress progress = play.Gm.GetDeckProgress();
        // 0.001 cannot be beaten by a real round, so it stays. 1000 is beaten, so the new normal
        // time replaces it.
        progress.easyMatchHighscore = 0.001f;
        progress.normalMatchHighscore = 1000;
        play.WinMatch();
        Assert.Equal(0.001f, progress.easyMatchHighscore);
        Assert.Contains("  best time: 00:00.001\n", play.Show());

        // Auto mode moves on to NORMAL here, as the next test shows.
        play.Run("click postGameButton", "key Return");
        play.WinMatch();
        Assert.InRange(progress.normalMatchHighscore, 0.01f, 1f);
        Assert.Contains(" [complete]\n", play.Show().Split('\n').Single(l => l.Contains("best time")) + "\n");
    }

    [Fact]
    public void AutoModeGoesEasyNormalHardThenToTheInputGame()
    {
        Play play = Start("katakana", 1, "learn easy button");
        // After easy come normal and hard, and then the typing round at EASY.
        foreach (Difficulty next in new[] { Difficulty.NORMAL, Difficulty.HARD })
        {
            play.WinMatch();
            play.Run("click postGameButton", "key Return");
            Assert.Equal(next, play.Gm.difficulty);
        }
        play.WinMatch();
        Assert.StartsWith("GameInput\n", play.Run("click postGameButton", "show"));
        Assert.Equal(Difficulty.EASY, play.Gm.difficulty);

        play = new Play().OpenDeck("katakana", 0);
        // The auto toggle switches to manual progress, so the button leads back to GameStart.
        play.Run("click auto skip toggle", "click learn normal button", "key Return");
        play.WinMatch();
        Assert.StartsWith("GameStart\n", play.Run("click postGameButton", "show"));
    }

    [Fact]
    public void SafeModeCountsUpWithNoHearts()
    {
        Play play = new Play().OpenDeck("kanji", 0);
        // Two clicks on the error toggle select safe mode, which swaps in the chill button. Its
        // timer counts up from zero, so after two seconds it reads 00:02 and the saved time lies
        // between 2 and 3 seconds. The typing round follows at CHILL.
        play.Run("click error mode toggle", "click error mode toggle", "click learn chill button", "key Return", "wait 2");
        string show = play.Show();
        Assert.Contains("  timerDisplay: 00:02.", show);
        Assert.DoesNotContain("heart", show);
        play.WinMatch();
        Assert.InRange(play.Gm.GetDeckProgress().chillMatchHighscore, 2f, 3f);
        Assert.StartsWith("GameInput\n", play.Run("click postGameButton", "show"));
        Assert.Equal(Difficulty.CHILL, play.Gm.difficulty);
    }
}
