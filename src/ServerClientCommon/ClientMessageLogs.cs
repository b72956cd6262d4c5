/*
 * One defence log entry, filled by Defended: bots used, percent, attacking player's ID, money
 * lost, time; Revenged is 1 until a revenge attack clears it.
 */
namespace ServerClientCommon
{
    public struct ClientMessageLogs
    {
        public int ReplyID;
        public ClientLogBot FstBot;
        public ClientLogBot SecBot;
        public ClientLogBot ThrBot;
        public byte Percent;
        public int AttackerClientID; // -1 = empty log
        public byte TrophyChange;    // signed change + 128
        public int MoneyChange;
        public int AttackTime;
        public byte Revenged;
    }
}
