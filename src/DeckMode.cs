/// <summary>
/// Nothing sets the deck mode, so STORY is the default.
/// </summary>
public enum DeckMode
{
    STORY
}
