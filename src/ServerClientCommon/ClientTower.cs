/*
 * A placed tower's state. VirtualTower is the same value as the Repairing flag, so both names test
 * one bit. Position uses the base grid, Rotation one byte of yaw.
 */
namespace ServerClientCommon
{
    public struct ClientTower
    {
        public static class ClientTowerFlags
        {
            public const ClientBuildingExtraFlags VirtualTower = ClientBuildingExtraFlags.Repairing;
        }

        public ClientTowerID ID;
        public byte Level;
        public ClientItemCondition Condition;
        public ClientBuildingExtraFlags ExtraFlags;
        public ClientBuildingPos Position;
        public byte Rotation; // yaw in steps of 1.412 degrees
        public int LastTime;
    }
}
