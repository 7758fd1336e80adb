/// <summary>
/// 游戏状态，存于LoadingController.gameStatus
/// </summary>
public enum PlayStatus
{
    /// <summary>
    /// The host's show command prints the current status by its name, such as playing.
    /// </summary>
    loading,
    playing,
    pause,
    pausing,
    paused,
    rebuilding,
    rebuilded,
    clear,
    clearing,
    cleared,
    fail
}
