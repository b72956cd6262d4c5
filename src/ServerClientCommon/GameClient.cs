/*
 * Holds one client's record. Identity, condition, name buffer, flags and resource counters always
 * exist, while ExtraInfo and the detail arrays from Towers to AttackLogs are created only by
 * AllocateAdditionalInfo and released by DeallocateAdditionalInfo, so callers must allocate before
 * touching them.
 */
using System;

namespace ServerClientCommon
{
	public class GameClient
    {
        public int ClientID;
        public int ClientCode;
        public ClientCondition ClientCond = ClientCondition.Free;
        /// <summary>
        /// Fixed-size buffer of CONSTANTS.ClientNameCnt characters; entries not written stay '\0'.
        /// </summary>
        public char[] Name = new char[CONSTANTS.ClientNameCnt];
        public ClientFlags ClientFlags;
        public byte ProfilePicture;
        public int XP;
        public int Trophy;
        public int Money;
        public int Gold;
        public Int32 ClanID = -1;

        //Instead of setting these by default, sets it when it's needed
        public ClientExtraInfo[] ExtraInfo;
        public ClientTower[] Towers;
        public ClientTrap[] Traps;
        public ClientStriker[] Strikers;
        public ClientWeapon[] Weapons;
        public ClientEquipment[] Equipments;
        public ClientRegion[] Regions;
        public ClientMessageLogs[] DefenceLogs;
        public ClientMessageLogs[] AttackLogs;

        public byte RegionID;
        public int ShieldFinishTime;
        public int ActiveUntilTime;
        public int OnlineUntilTime;        

        /// <summary>
        /// Each call builds fresh arrays sized by CONSTANTS, so calling it again discards any data
        /// already stored in them.
        /// </summary>
        public void AllocateAdditionalInfo()
        {
            ExtraInfo = new ClientExtraInfo[1];
            // ExtraInfo holds a single entry, and its inner arrays are sized here alongside it.
            ExtraInfo[0].SinglePlayerMissions = new ClientSinglePlayerFlags[CONSTANTS.ClientSnglPlyrCnt];
            ExtraInfo[0].Tasks = new int[CONSTANTS.ClientTasksCnt];
            ExtraInfo[0].OneSignalUserID = new byte[16];
            Towers = new ClientTower[CONSTANTS.ClientTowersCnt];
            Traps = new ClientTrap[CONSTANTS.ClientTrapsCnt];
            Strikers = new ClientStriker[CONSTANTS.ClientStrikersCnt];
            Weapons = new ClientWeapon[CONSTANTS.ClientWeaponsCnt];
            Equipments = new ClientEquipment[CONSTANTS.ClientEquipmntCnt];
            Regions = new ClientRegion[CONSTANTS.ClientRegionsCnt];
            DefenceLogs = new ClientMessageLogs[CONSTANTS.ClientMessagesCnt];
            AttackLogs = new ClientMessageLogs[CONSTANTS.ClientMessagesCnt];
        }

        /// <summary>
        /// Sets every detail array to null; indexing any of them afterwards throws
        /// NullReferenceException until AllocateAdditionalInfo runs again.
        /// </summary>
        public void DeallocateAdditionalInfo()
        {
            ExtraInfo = null;
            Towers = null;
            Traps = null;
            Strikers = null;
            Weapons = null;
            Equipments = null;
            Regions = null;
            DefenceLogs = null;
            AttackLogs = null;
        }
    }
}
