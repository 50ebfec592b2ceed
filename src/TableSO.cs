/*
 * Asset that holds one symbol table: its ID, its symbols with their translations, and the decks
 * that cover ranges of those lists.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class TableSO : ScriptableObject
{
    public string ID;
    public List<string> symbols;         // correspond to each other
    public List<string> translations;
    public List<LearnDeck> decks;
}
