/*
 * Per-weapon state: level, timer condition and time, and remaining ammunition.
 */
namespace ServerClientCommon
{
    public struct ClientWeapon
    {
        public byte Level;
        public ClientItemCondition Condition;
        public int LastTime;
        public uint Ammo;
    }
}
