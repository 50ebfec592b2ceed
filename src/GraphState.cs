/// <summary>
/// How a UIElement is shown, as its screen's GetGraphState gives it.
/// </summary>
public enum GraphState
{
    ENABLED,
    DISABLED,
    COMPLETE,
    SELECTED,
    INVISIBLE,
    FLICKERING,
    PAUSED
}
