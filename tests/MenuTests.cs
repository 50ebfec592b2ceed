/*
 * Covers the main menu and options screens, save loading and saving, language and colour changes,
 * window handling, and some GameManager helpers called directly. new Play() starts from an empty
 * save folder, Play(folder) reads whatever is saved there, and Restart reopens the game on the
 * same save. Screen effects are read back from the Gm fields and materials, and from the text
 * dumped by "show".
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartOnAnEmptySaveOpensTheMainMenuInFrenchWithDarkColours()
    {
        string show = new Play().Show();

        Assert.StartsWith("Main Menu\n", show);
        Assert.Contains("  credits button: Crédits\n", show);
        Assert.Contains("  french button: Français [complete]\n", show);
        Assert.Contains("  dark color set button: Sombre [selected]\n", show);
    }

    [Fact]
    public void StartReadsSavedProgressAndMovesAnOldPlayTimeToTheKanjiTable()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // A save with only global totals: its 7260 seconds (2h1m) move to the kanji table, while
        // its 4 errors show only globally.
        File.WriteAllText(Path.Combine(folder, "Save.dat"), "{\"totalPlayTime\": 7260, \"totalErrorCount\": 4}");
        Play play = new(folder);
        Assert.Contains("Kanji : 0 / 22 symboles appris, 0 / 3 decks finis, 2h1m, 0 erreurs", play.Run("click story kanji button", "show"));
        Assert.Contains("Temps de jeu : 2h1m, erreurs : 4", play.Run("click back button", "click options button", "show"));

        // The first hiragana deck has a chill input time, so it is finished: 5 symbols learned and
        // the second deck opened. The third deck stays locked, and the table's own 60 seconds show
        // as 0h1m.
        File.WriteAllText(Path.Combine(folder, "Save.dat"), "{\"tablesProgress\": [{\"ID\": \"hiragana\", \"totalPlayTime\": 60, \"decksProgress\": [{\"chillInputHighscore\": 20}, {}]}], \"totalPlayTime\": 90}");
        string show = new Play(folder).Run("click story hiragana button", "show");
        Assert.Contains("Hiragana : 5 / 15 symboles appris, 1 / 3 decks finis, 0h1m, 0 erreurs", show);
        Assert.Contains("  symbol deck tile1: か | 5\n", show);
        Assert.Contains("  symbol deck tile2: さ | 5 [disabled]\n", show);
    }

    [Fact]
    public void MainMenuOpensEachScreenAndComesBack()
    {
        Play play = new();
        foreach ((string button, string scene) in new[] { ("credits button", "Crédit"), ("options button", "Options"), ("free button", "Mode Libre") })
        {
            Assert.StartsWith(scene + "\n", play.Run("click " + button, "show"));
            Assert.StartsWith("Main Menu\n", play.Run("click back button", "show"));
        }
        foreach ((string table, string first) in new[] { ("kanji", "一"), ("hiragana", "あ"), ("katakana", "ア") })
        {
            string show = play.Run($"click story {table} button", "show");
            Assert.StartsWith("Progression\n", show);
            Assert.Contains($"  symbol deck tile0: {first} | ", show);
            play.Run("click back button");
        }
    }

    [Fact]
    public void EnglishChangesEveryTextAtOnceAndIsKeptAfterARestart()
    {
        Play play = new();
        // The global time is cleared and the kanji table given 2 errors, to see both survive the
        // language change.
        play.Gm.progressV2.totalPlayTime = 0;
        play.Run("click story kanji button");
        play.Gm.tableProgress.totalErrorCount = 2;
        play.Run("click back button", "click english button");

        string show = play.Show();
        Assert.Contains("  credits button: Credits\n", show);
        Assert.Contains("  english button: English [complete]\n", show);
        Assert.Contains("  french button: Français\n", show);

        // After the restart the table ID reads kanjiEN, yet the errors set on the French kanji
        // table still show.
        play = play.Restart();
        Assert.Contains("  story kanji button: Kanji\n", play.Show());
        show = play.Run("click story kanji button", "show");
        Assert.Equal("kanjiEN", play.Gm.table.ID);
        Assert.Contains("Kanji: 0 / 22 symbols learned, 0 / 3 decks done, 0h0m, 2 errors", show);
        show = play.Run("click symbol deck tile0", "show");
        Assert.Contains("  deckNameText: Numbers\n", show);
        Assert.Contains("  learnEasyTimeText: No time\n", show);
        Assert.Contains("  error mode toggle: Hearts\n", show);
        Assert.Contains("  symbol tile(Clone): 一 | one\n", show);
    }

    [Fact]
    public void LightColoursFadeInEverywhereAndAreKeptAfterARestart()
    {
        Play play = new();
        play.Run("click light color set button");

        // colorSets[1] is the light set. The alpha check shows the fade has finished.
        ColorSetSO light = play.Gm.colorSets[1];
        Assert.Equal(light.primary, play.Gm.UIMaterial.GetColor("_Primary"));
        Assert.Equal(light.signature, play.Gm.UIStencilMaterial.GetColor("_Signature"));
        Assert.Equal(light.background, play.Gm._image.color);
        Assert.Equal(1, Play.Find<CanvasGroup>().alpha);
        Assert.Equal(light.primary, Play.Find<TMPro.TMP_Text>().color);
        Assert.Contains("  light color set button: Clair [selected]\n  dark color set button: Sombre\n", play.Show());

        play = play.Restart();
        Assert.Equal("light", play.Gm.colorSetID);
        Assert.Equal(light.background, play.Gm.UIMaterial.GetColor("_Background"));
        Assert.Contains("  light color set button: Clair [selected]\n", play.Show());
    }

    [Fact]
    public void FullscreenGoesBackToTheWindowSizeAndQuitClosesAndSaves()
    {
        Play play = new();
        // Fullscreen takes a width of 1920, and leaving it restores 1280x720.
        play.Run("click fullscreen button");
        Assert.True(Screen.fullScreen);
        Assert.Equal(1920, Screen.width);
        play.Run("click fullscreen button");
        Assert.False(Screen.fullScreen);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));

        // The quit button closes and writes Storage. Escape closes and writes Save.dat.
        play.Run("click quit button");
        Assert.True(play.Host.Closed);
        Assert.True(File.Exists(Path.Combine(play.Folder, "Storage")));

        play = new Play();
        play.Run("key Escape");
        Assert.True(play.Host.Closed);
        Assert.True(File.Exists(Path.Combine(play.Folder, "Save.dat")));
    }

    [Fact]
    public void FocusLossAndPauseSave()
    {
        Play play = new();
        // Losing focus saves, so a fresh Play on the same folder reads English.
        play.Run("click english button", "focus lost");
        Assert.Equal(Language.EN, new Play(play.Folder).Gm.lang);

        play = new Play();
        play.Run("click story kanji button", "click symbol deck tile0", "click auto skip toggle");
        // A pause saves manual progress mode along with the one deck entry made when deck 0 was
        // opened.
        Engine.SendToAll("OnApplicationPause", true);
        play = new Play(play.Folder);
        Assert.Equal(ProgressMode.MANUAL, play.Gm.progressMode);
        Assert.Single(play.Gm.tableProgress.decksProgress);
    }

    [Fact]
    public void SetTableTakesTheEnglishVariantAndKeepsTheTableOnAnUnknownOne()
    {
        GameManager gm = new Play().Gm;
        gm.SetTable("hiragana");
        // An unknown table leaves both the table and its ID unchanged.
        gm.SetTable("romaji");
        Assert.Equal("hiragana", gm.tableID);
        Assert.Equal("hiragana", gm.table.ID);

        gm.lang = Language.EN;
        // In English, kanji takes the kanjiEN table while tableID keeps "kanji". Katakana has no
        // English variant.
        gm.SetTable("kanji");
        Assert.Equal("kanjiEN", gm.table.ID);
        Assert.Equal("kanji", gm.tableID);
        gm.SetTable("katakana");
        Assert.Equal("katakana", gm.table.ID);
    }

    [Fact]
    public void RefreshTableProgressLeavesOutLargeDecksAndDoesNotAddUp()
    {
        GameManager gm = new Play().Gm;
        // Decks of 5, 20 and 6 symbols. The first two are finished (hard input, chill input), but
        // only the 5-symbol deck counts as learned, because the 20-symbol deck is left out. The
        // third has only a match time, so it is not finished. A second refresh gives the same
        // numbers, so they are recomputed, not added.
        gm.table = new TableSO { decks = new List<LearnDeck> { new(0, 5, "a"), new(5, 20, "b"), new(25, 6, "c") } };
        gm.tableProgress = new TableProgress
        {
            decksProgress = new List<DeckProgress> { new() { hardInputHighscore = 3 }, new() { chillInputHighscore = 4 }, new() { hardMatchHighscore = 2 } }
        };
        gm.RefreshTableProgress();
        gm.RefreshTableProgress();
        Assert.Equal(5, gm.tableProgress.learnedSymbolsCount);
        Assert.Equal(2, gm.tableProgress.finishedDecksCount);

        // GetDeckProgress on index 5 grows the list to six entries, and the added ones start with
        // highscores of -1.
        gm.learnDeckIndex = 5;
        gm.GetDeckProgress().easyMatchHighscore = 1;
        Assert.Equal(6, gm.tableProgress.decksProgress.Count);
        Assert.Equal(-1, gm.tableProgress.decksProgress[4].easyMatchHighscore);
    }

    [Fact]
    public void ResolveStringVarDisplayReplacesEachPlaceholder()
    {
        GameManager gm = new Play().Gm;
        // 3725 seconds is 1h2m (3600 + 125, with minutes rounded down) and 59 seconds is 0h0m. The
        // last six values are the error limits 5, 3, 1 and the time penalties 2, 4, 6.
        gm.progressV2.totalPlayTime = 3725;
        gm.progressV2.totalErrorCount = 7;
        gm.tableProgress.totalPlayTime = 59;
        gm.tableProgress.totalErrorCount = 2;
        gm.tableProgress.learnedSymbolsCount = 10;
        gm.tableProgress.finishedDecksCount = 1;
        gm.clue = "s_____";
        Assert.Equal("Kanji 10/22 1/3 7 1h2m 2 0h0m s_____ 5 3 1 2 4 6",
            gm.ResolveStringVarDisplay("$tableId $KanjisStudy/$TotalKanjis $finishedDeckCount/$totalDeckCount $totalErrorCount $totalPlayTime $tableErrorCount $tablePlayTime $clue " +
                "$easyErrorLimit $normalErrorLimit $hardErrorLimit $easyTimePenalty $normalTimePenalty $hardTimePenalty"));

        gm.lang = Language.EN;
        gm.SetTable("kanji");
        Assert.Equal("Kanji", gm.ResolveStringVarDisplay("$tableId"));
        gm.SetTable("hiragana");
        Assert.Equal("Hiragana", gm.ResolveStringVarDisplay("$tableId"));
    }
}
