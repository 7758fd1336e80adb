/// <summary>
/// 记录主菜单选择的模式，供选关流程使用
/// </summary>
public class LevelManager
{
    /// <summary>
    /// Static, so the choice survives scene loads; while unset it is SubLevel.
    /// </summary>
    public static ChooseLevel currentChoose;
    public static int clickedLevel = 0;
}
