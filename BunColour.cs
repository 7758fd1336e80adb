/// <summary>
/// 棋子颜色：0到9为颜色，BunTypeUnknown表示棋格上没有颜色
/// </summary>
public enum BunColour
{
    /// <summary>
    /// Values are cast straight from ints; the host's board command prints 0 as A, 1 as B, and this
    /// value as '.'.
    /// </summary>
    BunTypeUnknown = -1,
    BunTypeA = 0,
    BunTypeB = 1,
    BunTypeC = 2,
    BunTypeD = 3,
    BunTypeE = 4,
    BunTypeF = 5,
    BunTypeG = 6,
    BunTypeH = 7,
    BunTypeI = 8,
    BunTypeJ = 9
}
