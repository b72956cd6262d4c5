/*
 * Tower IDs indexing Database.Towers; None and NoTower both mean zero.
 */
namespace ServerClientCommon
{
    public enum ClientTowerID : byte
    {
        None = 0,
        NoTower = None,
        Rifle = 1,
        Shotgun = 2,
        Pistol = 3,
        Sniper = 4,
        Minigun = 5
    }
}
