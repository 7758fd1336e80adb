using System;

/// <summary>
/// 定义一个GRID上的棋格
/// </summary>
public class GridCell {
    private BunColour bunType = BunColour.BunTypeUnknown;
    /// <summary>
    /// -1 means no position; the constructor always sets both coordinates.
    /// </summary>
    public int x = -1;				// GRID上的X坐标
    public int y = -1;				// GRID上的Y坐标
    private SpriteBun bun;			// 棋格上的棋子
    private SpriteBunFrame frame;	// 棋格
    private Boolean isLocked;		// 是否锁定

    public GridCell(int nx, int ny)
    {
        x = nx;
        y = ny;
    }

    // 定义等于的比较
    public override bool Equals(System.Object obj)
    {
        // == is not overloaded here, so this is reference equality: two cells with the same x and
        // y are not equal.
        GridCell p = (GridCell)obj;
        if (this == p) {
            return true;
        }

        return false;
    }

    //重载比较功能
    public override int GetHashCode()
    {
        // Using the base hash keeps it consistent with the reference equality above when cells are
        // used as keys.
        return base.GetHashCode();
    }

    #region Getter And Setter Method
    /// <summary>
    /// 本属性用于获取或修改是否锁定Cell
    /// </summary>
    /// <value>locked or not</value>
    public Boolean IsLocked
    {
        get { return isLocked; }
        set { this.isLocked = value; }
    }

    /// <summary>
    /// 本属性用于获取或修改当前cell的frame
    /// </summary>
    /// <value>bun frame</value>
    public SpriteBunFrame Frame
    {
        get { return frame; }
        set { this.frame = value; }
    }

    /// <summary>
    /// 本属性用于获取或修改当前cell的bun
    /// </summary>
    /// <value>bun value</value>
    public SpriteBun Bun
    {
        get { return bun; }
        set { this.bun = value; }
    }

    /// <summary>
    /// Gets or sets the type of the bun.
    /// </summary>
    /// <value>The type of the bun.</value>
    public BunColour BunType
    {
        get { return bunType; }
        set { this.bunType = value; }
    }
    #endregion
}
