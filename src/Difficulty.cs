/// <summary>
/// The rule levels a game can run at; CHILL's buttons are grouped apart.
/// </summary>
public enum Difficulty
{
    EASY,
    NORMAL,
    HARD,
    CHILL
}
