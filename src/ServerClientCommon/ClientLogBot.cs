/*
 * Striker ID and level recorded for one bot in a log.
 */
namespace ServerClientCommon
{
    public struct ClientLogBot
    {
        public byte ID;
        public byte Level;
    }
}
