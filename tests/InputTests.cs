/*
 * Plays the typing round through the Play harness and checks the text that "show" dumps and the
 * progress saved afterwards. Each test opens a deck, starts a memorize round and answers it.
 * Expected answers come from play.Answers(), so the tests hold whatever order the symbols are
 * drawn in. Start opens the deck with matched: true, because StoryTests shows a memorize button
 * disabled on a deck opened without it.
 */
using System;
using Xunit;

public class InputTests
{
    static Play Start(string table, int deck, string button)
    {
        Play play = new Play().OpenDeck(table, deck, matched: true);
        play.Run("click " + button, "key Return");
        return play;
    }

    [Fact]
    public void AWonRoundRecordsItsBestTime()
    {
        Play play = new Play().OpenDeck("hiragana", 0, matched: true);
        // Before any win, the best-time line shows the no-time text with the flickering marker.
        Assert.Contains("  best time: Pas de temps [flickering]\n", play.Run("click memorize easy button", "show"));
        // This round is started with startButton rather than Return, and the next assert checks
        // that focus then sits on the guess field so typing goes straight in.
        play.Run("click startButton");
        Assert.Same(Play.Find<GameInput>().guess.gameObject, Play.Find<UnityEngine.EventSystems.EventSystem>().currentSelectedGameObject);
        play.WinInput();

        string show = play.Show();
        Assert.Contains("  progressDisplay: 5 / 5\n", show);
        Assert.Contains("  postGameButton: Suivant\n", show);
        // The highscore is kept in seconds and drawn as minutes:seconds.milliseconds, so 0.123
        // shows as 00:00.123. A single won round is the table's whole play time.
        float best = play.Gm.GetDeckProgress().easyInputHighscore;
        Assert.InRange(best, 0.01f, 1f);
        Assert.Contains($"  best time: 00:00.{(int)(best * 1000):000}\n", show);
        Assert.Equal(best, play.Gm.tableProgress.totalPlayTime, 3);
    }

    [Fact]
    public void KanjiAcceptOneSmallTypoOnly()
    {
        Play play = Start("kanji", 0, "memorize easy button");
        GameInput input = Play.Find<GameInput>();
        // Each call moves on through the same round. It first answers every symbol whose first
        // answer is under four letters, so the edits below have room. It then sends an edited
        // answer and counts it accepted when no clue appears.
        bool Accepts(Func<string, string> typo)
        {
            while (play.Answers()[0].Length < 4)
                play.Answer(play.Answers()[0]);
            play.Answer(typo(play.Answers()[0]));
            return !input.clueText.activeSelf;
        }

        // With "abcd", one added, dropped or changed letter ("abcde", "bcd", "xbcd") or one swap
        // of neighbours ("bacd") passes, but two changed letters ("xycd") or swapping the first
        // and third ("cbad") fails.
        Assert.True(Accepts(a => a + "e"));
        Assert.True(Accepts(a => a[1..]));
        Assert.True(Accepts(a => "x" + a[1..]));
        Assert.True(Accepts(a => a[1] + a[..1] + a[2..]));
        Assert.False(Accepts(a => "xy" + a[2..]));
        Assert.False(Accepts(a => a[2] + a[1..2] + a[0] + a[3..]));
    }

    [Fact]
    public void KanaNeedTheExactReadingAndAMissedSymbolDoesNotCount()
    {
        Play play = Start("katakana", 1, "memorize easy button");
        string symbol = Play.Find<GameInput>().symbolText.text;
        // Dropping the first letter and adding "i" is wrong for kana, so the symbol stays and the
        // clue reveals one letter.
        string show = play.Answer(play.Answers()[0][1..] + "i") + play.Show();
        Assert.Contains("  symbolText: " + symbol + "\n", show);
        Assert.Contains("  clue text: Indice : k_\n", show);

        // Once the right reading is given the symbol leaves, but progress stays at 0 / 5: a missed
        // symbol earns no point, and the one miss is the only error recorded.
        show = play.Answer(play.Answers()[0]) + play.Show();
        Assert.DoesNotContain("  symbolText: " + symbol + "\n", show);
        Assert.Contains("  progressDisplay: 0 / 5\n", show);
        play.WinInput();
        Assert.Equal(1, play.Gm.tableProgress.totalErrorCount);
    }

    [Fact]
    public void AnyOfSeveralAnswersCounts()
    {
        Play play = Start("kanji", 1, "memorize normal button");
        // The last of several accepted answers counts as correct. Symbols with a single answer are
        // passed with it until one with several comes up.
        play.Answer(play.Answers()[^1]);
        while (play.Answers().Length == 1)
            play.Answer(play.Answers()[0]);
        play.Answer(play.Answers()[^1]);
        play.WinInput();
        Assert.Equal(0, play.Gm.tableProgress.totalErrorCount);
    }

    [Fact]
    public void MissesShowGrowingCluesAndTheFourthMovesOn()
    {
        Play play = Start("kanji", 0, "memorize easy button");
        while (play.Answers()[0].Length < 4)
            play.Answer(play.Answers()[0]);
        string answer = play.Answers()[0];
        string symbol = Play.Find<GameInput>().symbolText.text;

        // An empty guess sent with Return counts as a miss. The clue grows from the first letter,
        // to answer.Length / 2 letters (two letters and three blanks for a five-letter answer), to
        // the whole answer.
        Assert.Contains($"  clue text: Indice : {answer[0]}{new string('_', answer.Length - 1)}\n", play.Run("type", "key Return", "show"));
        Assert.Contains($"  clue text: Indice : {answer[..(answer.Length / 2)]}{new string('_', answer.Length - answer.Length / 2)}\n", play.Answer("zz") + play.Show());
        Assert.Contains($"  clue text: Indice : {answer}\n", play.Answer("zz") + play.Show());
        // The fourth miss drops the symbol with no clue and costs a heart, which leaves only heart
        // 0.
        string show = play.Answer("zz") + play.Show();
        Assert.DoesNotContain("clue text", show);
        Assert.DoesNotContain("  symbolText: " + symbol + "\n", show);
        Assert.Contains("  heart 0\n", show);
        Assert.DoesNotContain("  heart 1\n", show);

        play.WinInput();
        Assert.Equal(4, play.Gm.tableProgress.totalErrorCount);
    }

    [Fact]
    public void HardOrChillInAutoModeGoesToTheNextDeckButTheLastStays()
    {
        // In auto mode, a won hard round leads to the next deck at EASY.
        Play play = Start("kanji", 0, "memorize hard button");
        play.WinInput();
        Assert.Contains("  deckNameText: Jours de la semaine\n", play.Run("click postGameButton", "show"));
        Assert.Equal(Difficulty.EASY, play.Gm.difficulty);

        // Hiragana deck 2 is the last one. Hard allows one miss, so a miss forces a restart, and
        // the won retry offers a way back that keeps the same deck.
        play = Start("hiragana", 2, "memorize hard button");
        string show = play.Answer("zz") + play.Show();
        Assert.Contains("  postGameButton: Recommencer\n", show);
        play.Run("click postGameButton", "key Return");
        play.WinInput();
        Assert.Contains("  postGameButton: Retour\n", play.Show());
        Assert.Contains("  deckNameText: sa - so\n", play.Run("click postGameButton", "show"));

        // A chill round in auto mode also moves on. The chill match time is set first, which the
        // chill memorize round needs.
        play = new Play().OpenDeck("katakana", 0);
        play.Gm.errorMode = ErrorMode.CHILL;
        play.Gm.GetDeckProgress().chillMatchHighscore = 10;
        play.Run("click back button", "click symbol deck tile0", "click memorize chill button", "key Return");
        play.WinInput();
        Assert.Contains("  deckNameText: ka - ko\n", play.Run("click postGameButton", "show"));
    }
}
