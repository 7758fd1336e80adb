/// <summary>
/// 炸弹类型：Randing为循环变色的颜色炸弹，RandCombo8/RandCombo12为连击炸弹，RandStop停止
/// </summary>
public enum RandType
{
    /// <summary>
    /// RandStop is 0, so it is also the default of an unset field.
    /// </summary>
    RandStop,
    Randing,
    RandCombo8,
    RandCombo12
}
