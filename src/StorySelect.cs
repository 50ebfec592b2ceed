/*
 * Deck selection screen. Init creates a tile for each deck in the table and appends the deck index
 * to each tile's UIElement ID. Only decks that have a progress entry get a click handler, plus the
 * first deck when no progress exists yet. It then scrolls the list to the latest unlocked deck.
 * GetGraphState parses the index back out of the ID and shows a tile as disabled, enabled, or
 * complete once a hard or chill input time exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StorySelect : ScreenBehavior
{
    public Transform decksParent;
    public GameObject deckTilePrefab;
    public RectTransform scrollArea;
    public RectTransform deckView;

    public override GraphState GetGraphState(string UIElementID)
    {
        if (!UIElementID.StartsWith("symbol deck tile"))
            return UIElementID == "" ? GraphState.ENABLED : base.GetGraphState(UIElementID);

        // "symbol deck tile" is 16 characters long, so "symbol deck tile3" yields 3. Init appends
        // this index.
        int deckIndex = int.Parse(UIElementID[16..]);
        TableProgress tableProgress = gm.tableProgress;

        // A deck is unlocked only when it has a progress entry. With 2 entries, indices 0 and 1
        // are usable and index 2 is disabled. Deck 0 stays enabled even with no entries.
        if (tableProgress.decksProgress.Count <= deckIndex && deckIndex != 0) 
            return GraphState.DISABLED;
        else if (deckIndex == 0 && tableProgress.decksProgress.Count == 0)
            return GraphState.ENABLED;

        DeckProgress deckProgress = tableProgress.decksProgress[deckIndex];

        return deckProgress.hardInputHighscore != -1 || deckProgress.chillInputHighscore != -1 ? GraphState.COMPLETE : GraphState.ENABLED;
    }

    protected override void Init()
    {
        GameObject latestDeckTile = null;

        for (int i = 0; i < gm.table.decks.Count; i++)
        {
            GameObject  tileInstance     = Instantiate(deckTilePrefab, decksParent);
            Button      button           = tileInstance.transform.GetComponent<Button>();
            UIElement   elem             = tileInstance.transform.GetComponent<UIElement>();
            TMP_Text    symbolText       = tileInstance.transform.GetChild(0).GetComponent<TMP_Text>();
            TMP_Text    numberOfSymbolsText = tileInstance.transform.GetChild(1).GetComponent<TMP_Text>();

            elem.script = this;
            elem.UIElementID += i;

            symbolText.text = gm.table.symbols[gm.table.decks[i].firstIndex];
            symbolText.enableAutoSizing = symbolText.text.Length > 1;
            numberOfSymbolsText.text = gm.table.decks[i].count.ToString();

            // Copies the loop variable so each click handler keeps its own deck index.
            int learnDeckIndex = i;
            int deckCount = gm.tableProgress.decksProgress.Count;

            // Locked tiles are still created and shown, but they get no click handler.
            if (deckCount <= i && i != 0)
                continue; // skip
            button.onClick.AddListener(() =>
            {
                gm.learnDeckIndex = learnDeckIndex;
                gm.LoadScene(SceneState.STORY_DECK);
            });

            // Remembers the last deck that has progress, or deck 0 when there is none, as the
            // scroll target.
            if (i == deckCount - 1 || (deckCount == 0 && i == 0))
                latestDeckTile = tileInstance;
        }

        if (latestDeckTile)
        {
            // Forces a layout pass first so the tile's world position is up to date before the
            // scroll offset is computed from it.
            Canvas.ForceUpdateCanvases();
            // Shifts the scroll content so the latest tile sits 15 units from the top of the view,
            // using positions converted into the view's local space.
            scrollArea.anchoredPosition = (Vector2)deckView.transform.InverseTransformPoint(scrollArea.position)
                - (Vector2)deckView.transform.InverseTransformPoint(new Vector2(scrollArea.position.x, latestDeckTile.transform.position.y + 15));
        }
    }
}
