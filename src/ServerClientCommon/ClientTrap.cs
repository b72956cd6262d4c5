/*
 * A placed trap's type, level, flags, grid position and one-byte rotation.
 */
namespace ServerClientCommon
{
    public struct ClientTrap
    {
        public ClientTrapID ID;
        public byte Level;
        public ClientBuildingExtraFlags ExtraFlags;
        public ClientBuildingPos Position;
        public byte Rotation;
    }
}
