/// <summary>
/// What a lucky-spin slot pays out.
/// </summary>
public enum SLOT_TYPE
{
    COIN,
    WEAPON,
    HAT,
    PROTECTCHARM
}
