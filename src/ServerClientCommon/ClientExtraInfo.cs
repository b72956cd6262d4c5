/*
 * Extra player state the rules read: bomb and safe positions, energy clock, mission flags at
 * mission number minus one, equipped IDs (0 empty), kevlar percent, Tasks[0] task bits, ATM and
 * reward streak.
 */
namespace ServerClientCommon
{
    public struct ClientExtraInfo
    {
        public ClientBuildingPos BombPos;
        public ClientBuildingPos SafePos;
        public int EnergyTime;
        public ushort SuccesfulAttacks;
        public ushort SuccesfulDefences;
        public ClientSinglePlayerFlags[] SinglePlayerMissions;
        public byte WeaponSlot1;
        public byte WeaponSlot2;
        public byte EquiptSlot1;
        public byte EquiptSlot2;
        public byte KevlarPercent;
        public int[] Tasks;
        public ClientATM ATM;
        public byte RewardDay;
        public int RewardFinishTime;
        public byte[] OneSignalUserID;
    }
}
