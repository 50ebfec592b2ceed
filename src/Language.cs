/// <summary>
/// Saved as its number; FR (1) is the default.
/// </summary>
public enum Language
{
    EN,
    FR
}
