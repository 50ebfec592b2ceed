/// <summary>
/// Whether decks advance on their own or by hand, as the deck screen's two texts name it.
/// </summary>
public enum ProgressMode
{
    AUTO,
    MANUAL
}
