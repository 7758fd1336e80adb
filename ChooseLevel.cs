/// <summary>
/// 选关方式
/// </summary>
public enum ChooseLevel
{
    SubLevel
}
