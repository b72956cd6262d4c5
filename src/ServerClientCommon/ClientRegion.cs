/*
 * A region's discovery state; Upgrading becomes Ready once LastTime passes.
 */
namespace ServerClientCommon
{
    public struct ClientRegion
    {
        public ClientItemCondition Condition;
        public int LastTime;
    }
}
