/*
 * A constant alias: Empty equals ClientTowerID.None, value zero.
 */
namespace ServerClientCommon
{
    public static class ClientTowerIDs
    {
        public const ClientTowerID Empty = ClientTowerID.None;
    }
}
