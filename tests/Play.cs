using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started by the host on a save folder of its own, driven with the host's commands.
/// </summary>
public class Play
{
    public readonly string Folder;
    public readonly Host Host;

    public Play(string folder = null)
    {
        Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
        Host = Host.Start(Folder);
    }

    public GameManager Gm => Host.Gm;

    public string Run(params string[] commands) => string.Concat(commands.Select(Host.Run));

    public string Show() => Host.Run("show");

    /// <summary>
    /// Quits, and starts again on the same save.
    /// </summary>
    public Play Restart()
    {
        Host.Run("quit");
        return new Play(Folder);
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Opens a deck's screen of a table; decks before it count as opened, and the deck's hard match
    /// round as done when asked.
    /// </summary>
    public Play OpenDeck(string table, int deck, bool matched = false)
    {
        Gm.SetTable(table);
        Gm.learnDeckIndex = deck;
        if (matched) Gm.GetDeckProgress().hardMatchHighscore = 10;
        Gm.GetDeckProgress();
        Run("click story " + table + " button", "click symbol deck tile" + deck);
        return this;
    }

    /// <summary>
    /// Taps a symbol of the match game that is still home, then its translation.
    /// </summary>
    public void PairOne()
    {
        GameMatch match = Find<GameMatch>();
        GrabTile symbol = match.grabTiles.First(t => t.symbol && t.gameObject.activeSelf && t.landSpot == null);
        GrabTile translation = match.grabTiles.First(t => !t.symbol && t.gameObject.activeSelf && t.landSpot == null && t.ID == symbol.ID);
        Run($"tap {Array.IndexOf(match.grabTiles, symbol)}", $"tap {Array.IndexOf(match.grabTiles, translation)}");
    }

    public void WinMatch()
    {
        while (!Find<GameMatch>().postGameButton.gameObject.activeSelf)
            PairOne();
    }

    /// <summary>
    /// The accepted answers of the symbol shown in the input game.
    /// </summary>
    public string[] Answers() => Gm.table.translations[Gm.table.symbols.IndexOf(Find<GameInput>().symbolText.text)].Split(", ");

    public string Answer(string text) => Run("type " + text, "key Return");

    public void WinInput()
    {
        while (!Find<GameInput>().postGameButton.gameObject.activeSelf)
            Answer(Answers()[0]);
    }
}
