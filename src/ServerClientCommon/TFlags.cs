/*
 * Gives the repairing building flag a second name, Locked.
 */
namespace ServerClientCommon
{
    public static class TFlags
    {
        public const ClientBuildingExtraFlags Locked = ClientBuildingExtraFlags.Repairing;
    }
}
