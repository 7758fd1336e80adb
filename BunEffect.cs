/// <summary>
/// 棋子特效：Explode消除3x3，Cross消除整行整列
/// </summary>
public enum BunEffect
{
    Normal,
    Explode,
    Cross
}
