/*
 * Defines a deck as a symbol range plus the serializable records of best times, errors and play
 * time per deck, per table and overall.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LearnDeck
{
    /// <summary>
    /// Index of the deck's first symbol; the deck spans firstIndex to firstIndex + count - 1.
    /// </summary>
    public int firstIndex;
    public int count;
    public string name;

    public LearnDeck(int _index, int _count, string _name)
    {
        firstIndex = _index;
        count = _count;
        name = _name;
    }
}

[System.Serializable]
public class DeckProgress
{
    // Match
    public float easyMatchHighscore = -1f;
    public float normalMatchHighscore = -1f;
    public float hardMatchHighscore = -1f;
    public float chillMatchHighscore = -1f;
    
    // Input
    public float easyInputHighscore = -1f;
    public float normalInputHighscore = -1f;
    public float hardInputHighscore = -1f;
    public float chillInputHighscore = -1f;
}

[System.Serializable]
public class TableProgress
{
    public string ID;

    public int learnedSymbolsCount;
    public int finishedDecksCount;
    public int totalErrorCount;
    public double totalPlayTime;
    public List<DeckProgress> decksProgress = new List<DeckProgress>();
}

[System.Serializable]
public class ProgressV2
{
    /// <summary>
    /// Not serialized, so these IDs are not saved with the progress data.
    /// </summary>
    [System.NonSerialized] public List<string> tablesProgressIDs = new List<string>();
    public List<TableProgress> tablesProgress = new List<TableProgress>();
    public int totalErrorCount;
    public double totalPlayTime;
}
