/*
 * Striker bot levels plus one timer shared by upgrades and healing.
 */
namespace ServerClientCommon
{
    public struct ClientStriker
    {
        public byte RankLvl;
        public byte WeaponLvl;
        public byte KevlarLvl;
        public ClientItemCondition Condition;
        public int LastTime;
    }
}
