/// <summary>
/// Saved as its number; 0 is the default and starts the toggle's cycle.
/// </summary>
public enum ErrorMode
{
    ERROR_LIMIT,
    TIME_PENALTY,
    CHILL
}
