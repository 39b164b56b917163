/// <summary>
/// Steps in the order the start goes through them; the first is the value before any check.
/// </summary>
public enum AppState
{
    NEED_ASSOCIATE_TIER,
    NEED_GAME_CONFIG,
    NEED_DOWNLOAD_AFFICHETTE,
    APP_IS_READY,
    NEED_WEB_CONNEXION,
    APP_BLOCK_BECAUSE_HACK_APPLI
}
