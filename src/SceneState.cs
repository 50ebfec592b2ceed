/// <summary>
/// Follows GameManager.sceneNames: the value is the index of the scene's name.
/// </summary>
public enum SceneState
{
    VOID,
    MAIN_MENU,
    CREDITS,
    OPTIONS,
    STORY_PROGRESS,
    STORY_DECK,
    INPUT_GAME,
    MATCH_GAME,
    FREE_SELECT
}
