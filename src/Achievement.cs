/// <summary>
/// Enumerates achievements, from battle outcomes and battle counts to buying and selling items and
/// capturing land.
/// </summary>
public enum Achievement {
    FIRST_BLOOD,
    WIN_BATTLE,
    LOST_BATTLE,
    BUY_ITEM,
    WIN_10_BATTLES,
    WIN_50_BATTLES,
    TAKE_100_BATTLES,
    LOST_20_BATTLES,
    SELL_ITEM,
    BUNDLE_MAN,
    CAPTURE_LAND,
    SLAVE_MASTER,
    TEACHER,
    ARCHITECT,
    DWARF_LIFE,
    FRIENDLY_FIRE
}
