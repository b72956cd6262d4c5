/*
 * Per-equipment state: level, timer condition and time, stock count.
 */
namespace ServerClientCommon
{
    public struct ClientEquipment
    {
        public byte Level;
        public ClientItemCondition Condition;
        public short Count;
        public int LastTime;
    }
}
