/// <summary>
/// 消除类型：三连、四连、五连及T/L字型
/// </summary>
public enum MatchType
{
    Match3,
    Match4,
    Match5,
    MatchCross
}
