/// <summary>
/// 棋盘尺寸：行列数、棋格宽度、棋子缩放及颜色数量
/// </summary>
public class GameSizeItem
{
    /// <summary>
    /// Columns and rows bound the playable part of the grid, and a cell with x or y at or past them
    /// counts as off the board.
    /// </summary>
    public int columns;
    public int rows;
    public float gridWidth;
    public float bunScale;
    /// <summary>
    /// Colours dealt run from 0 to bunTypeCount - 1, since the int Random.Range leaves out its top.
    /// </summary>
    public int bunTypeCount;

    public GameSizeItem()
    {
    }

    public GameSizeItem(int nColumns, int nRows, float fGridWidth, float fBunScale, int nBunTypeCount)
    {
        columns = nColumns;
        rows = nRows;
        gridWidth = fGridWidth;
        bunScale = fBunScale;
        bunTypeCount = nBunTypeCount;
    }
}
