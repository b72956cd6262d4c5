/*
 * Item states; Locked equals NotUnlocked, and timed non-Ready states become Ready once LastTime
 * passes.
 */
namespace ServerClientCommon
{
    public enum ClientItemCondition : byte
    {
        Locked = 0,
        NotUnlocked = Locked,
        Ready = 1,
        Upgrading = 2,
        Healing = 3,
        UpgradingRnk = 4,
        UpgradingWpn = 5,
        UpgradingKvl = 6
    }
}
