/// <summary>
/// 此类用于定义数据常数
/// </summary>
static class Const
{
    // 允许最大的行列数
    public static readonly int MAX_ROWS_COUNT = 12;
    /// <summary>
    /// The column limit equals the 12-row limit above, so the grid is at most 12 by 12.
    /// </summary>
    public static readonly int MAX_COLS_COUNT = 12;

    // 允许最大的手指数量

    public static readonly int MAX_FINGER_COUNT = 10;
    public static readonly int MAX_USERTIP_COUNT = 10;

    // 小于此时间显示提示
    public static readonly int MAX_AUTO_TIPTIME = 5;

    // 加分
    public static int EFFECT4_SCORE_MULTIPLE = 4;		// 产生4连消时加成倍数
    /// <summary>
    /// The score multipliers are plain mutable statics rather than readonly, so any code can
    /// reassign them while the game runs; the five-in-a-row value is the largest of the four.
    /// </summary>
    public static int EFFECT5_SCORE_MULTIPLE = 12;		// 产生5连消时加成倍数
    public static int EFFECTT_SCORE_MULTIPLE = 8;		// 产生T字型消时加成倍数
    public static int SPECIAL_SCORE_MULTIPLE = 2;		// 炸弹消除加成倍数

    // 榜单存储文件名
    public static readonly string FILE_LEADERBOARD_CLASSIC = "LeaderBoardByClassic.leader";
    /// <summary>
    /// Each of the three game modes has its own leaderboard file.
    /// </summary>
    public static readonly string FILE_LEADERBOARD_TIMEATTACK = "LeaderBoardByTimeAttack.leader";
    public static readonly string FILE_LEADERBOARD_NIGHTMARE = "LeaderBoardByNightmare.leader";

    // 记录存储文件名
    public static readonly string FILE_RECORD_CLASSIC = "RecordByClassic.record";
    /// <summary>
    /// Record files use the same three-mode split, differing from the leaderboard names only in
    /// prefix and extension.
    /// </summary>
    public static readonly string FILE_RECORD_TIMEATTACK = "RecordByTimeAttack.record";
    public static readonly string FILE_RECORD_NIGHTMARE = "RecordByNightmare.record";

    // 加密方式
    public static readonly string FILE_ENCRYPT_PASSWD = "ENCRYPTION_PASSWORD_PLACEHOLDER";

    // 棋子Tag Id起始地址
    public static int BUN_TAG_BASE = 100;

    // 级别文件名
    public static readonly string FILE_LEVEL_DATA = "level062318100.data";
}
