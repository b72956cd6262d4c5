/*
 * Protocol values shared by server and client: retry timing, the fixed byte offsets of packet
 * fields, the lengths and offsets of database record sections, and the packet-type and ack enums.
 * Both ends must agree on every value, so a change on one side needs the same change on the other.
 */
using System;

namespace ServerClientCommon
{
    public static class CONSTANTS
    {
        /// <summary>
        /// Declared as a byte, so it cannot go above 255.
        /// </summary>
        public const byte SessionsBufferCap = 100;

        //.....CLIENT CONNECTION......................
        public const int SendIntrvl = 200; //mil | Ping<-->Respond inverval in send the packet
        /// <summary>
        /// If each retry waits the full SendTimeOut, the 30 retries of RetryCount add up to 90,000
        /// ms.
        /// </summary>
        public const int SendTimeOut = 3000; //mil | Time which server want to send packet again
        public const int RetryCount = 30; //times | How many times excipient the packet
        public const int ShowSlowRetry = 10; //times | After how many failt show slow connection message
        //......PACKET DEFINITION.....................

        public const ushort Version = 7;
        public const int Port = 11000;

        /// <summary>
        /// Takes bytes 0 to 3 at PPHeader, which is why PPSessionNo starts at 4.
        /// </summary>
        public const uint GameHeader = 0x991BFB02;
        //........................
        public const int ClientNameCnt = 20; //en chr | 20 Byte
        public const int ClientTowersCnt = 20; //Towers network stream | 100 Byte
        public const int ClientTrapsCnt = 20; //Traps network stream | 200 Byte
        public const int ClientStrikersCnt = 10; //Strikers network stream | 80 Byte
        public const int ClientWeaponsCnt = 45; //Weapon network stream | 450 Byte
        public const int ClientEquipmntCnt = 20; //Equipment network stream | 160 Byte
        public const int ClientRegionsCnt = 10; //Regions network stream | 40 Byte
        public const int ClientMessagesCnt = 15; //Messages network stream | 150 Byte
        public const int ClientSnglPlyrCnt = 150;
        public const int ClientTasksCnt = 32; //Tasks
        public const int TokenCharsCnt = 30; //en chr | 30 Byte

        //........Data Base PACKET sizes.........
        public const ushort DBHeader = 6;

        /// <summary>
        /// Each position below is the previous position plus its length. Worked through, the
        /// positions are: ExtraInfo 80, Towers 410, Traps 710, Strikers 910, Weapons 990,
        /// Equipments 1440, Region 1600.
        /// </summary>
        public const ushort DBBasicInfoLength = 80;
        public const ushort DBExtraInfoLength = 330;
        public const ushort DBTowersLength = 300;
        public const ushort DBTrapsLength = 200;
        public const ushort DBStrikersLength = 80;
        public const ushort DBWeaponsLength = 450;
        public const ushort DBEquipmntsLength = 160;
        public const ushort DBRegionLength = 50;
        public const ushort DBDefendLogsLength = 375; //75 * 5
        public const ushort DBAttackLogsLength = 375; //75 * 5

        /// <summary>
        /// AttackLogs starts at 2025 and ends at 2025 + 375 = 2400, which matches this total
        /// exactly.
        /// </summary>
        public const ushort DBTotalClientBytes = 2400; //send and recieve

        //Packet Positions
        public const ushort DBBasicInfoPos = 0;
        public const ushort DBExtraInfoPos = DBBasicInfoPos + DBBasicInfoLength;
        public const ushort DBTowersPos = DBExtraInfoPos + DBExtraInfoLength;
        public const ushort DBTrapsPos = DBTowersPos + DBTowersLength;
        public const ushort DBStrikersPos = DBTrapsPos + DBTrapsLength;
        public const ushort DBWeaponsPos = DBStrikersPos + DBStrikersLength;
        public const ushort DBEquipmntsPos = DBWeaponsPos + DBWeaponsLength;
        public const ushort DBRegionPos = DBEquipmntsPos + DBEquipmntsLength;
        /// <summary>
        /// This is a literal value. It equals DBRegionPos (1600) + DBRegionLength (50), but it is
        /// not derived from them. Any change to an earlier length must be repeated here, or the log
        /// sections will overlap or leave a gap.
        /// </summary>
        public const ushort DBDefendLogPos = 1650;
        public const ushort DBAttackLogsPos = DBDefendLogPos + DBDefendLogsLength;

        //.........PACKET STRUCTURE........BYTE.........
        public const ushort PPHeader = 0;
        /// <summary>
        /// Header layout: bytes 0 to 3 hold the header and bytes 4 to 7 the session. Byte 8 is the
        /// sequence and byte 9 the reply sequence. Bytes 10 to 11 hold the CRC, byte 12 the packet
        /// ID and byte 13 the ack.
        /// </summary>
        public const ushort PPSessionNo = 4; //byte | * ID
        public const ushort PPSequence = 8; //byte | * ID
        public const ushort PPReplySeq = 9; //byte | * ID
        public const ushort PPCRC = 10; //ushort | Evaluate at the time of sending
        
        //DATA SEGMENT
        public const ushort PPPacketID = 12; //byte | * SYSTEM (Connection,Check,Login,Buy,Upgrade,Chest)
        public const ushort PPAck = 13; //byte

        /// <summary>
        /// Bytes 14 to 17 hold the user ID and bytes 18 to 21 the user code, so server data begins
        /// at 22. PPClntData is also 14, so client data starts where UserID sits in the server
        /// layout.
        /// </summary>
        public const ushort PPUserID = 14; //uint
        public const ushort PPUserCode = 18; //uint

        //.........SERVER PACKET.........
        public const ushort PPServData = 22;

        //.........CLIENT PACKET.........
        public const ushort PPClntData = 14; //local

        /// <summary>
        /// No DateTimeKind is passed, so this value has Unspecified kind.
        /// </summary>
        public static DateTime BeginingOfTime = new DateTime(2016, 1, 1);

        public enum AckCondition : int
        {
            Request = 0,
            Respond = 1
        }
        
        /// <summary>
        /// The largest value is 152, so every ID fits in the single byte at PPPacketID. The values
        /// are grouped by tens and have gaps, so code must not treat them as one continuous range.
        /// </summary>
        public enum PcktID : int
        {
            Ping = 0,
            ServStat = 1, 
            ServStart = 2,
            ServStop = 3,
            ServBackup = 4,
            UsrStat = 6,
            UsrUpdateInfo = 7,
            UsrNew = 20, 
            UsrLogin = 21,
            UsrLogout = 22,
            UsrLockMe = 23,
            UsrData = 24,
            UsrChngNam = 25,
            UsrChngOnSig = 26,
            UsrExists = 27,
            LoadBascInf = 29,
            LoadExtrInf = 30,
            LoadTowers = 31,
            LoadTraps = 32,
            LoadStrikers = 33,
            LoadWeapons = 34,
            LoadEquips = 35,
            LoadRegions = 36,
            LoadDefLogs = 37,
            LoadAtkLogs = 38,
            PlyrTop = 50, 
            PlyrMyRank = 51,
            PlyrMyLeague = 52,
            AtckSpfcOpp = 60,
            AtckSrch4Op = 61,
            AtckMPStart = 62,
            AtckMPFin = 63,
            AtckSPFin = 64,
            ShpAddGold = 70,
            ShpExGld2Mon = 71,
            ShpBuyShld = 72,
            ShpFillEngy = 73,
            ShpDayRewrd = 74,
            ShpInvitCod = 75,
            ShpAddEngy = 76,
            ATMCollect = 80,
            ATMUpgrade = 81,
            ATMHurry = 82,
            TwrBuy = 100,
            TwrUpgrade = 101,
            TwrHurry = 102,
            TrpBuy = 110,
            TrpUpgrade = 111,
            TrpMove = 112,
            TrpHurry = 113,
            StrkUpgrade = 120,
            StrkHurry = 121,
            WpnUpgrade = 130,
            WpnEquipt = 131,
            WpnHurry = 132,
            WpnBuyAmmo = 133,
            EqptBuyAmmo = 140,
            EqptUpgrade = 141,
            EqptEquipt = 142,
            EqptHurry = 143,
            EqptChrgKvlr = 144,
            RgnDiscvr = 150,
            RgnChng = 151,
            RgnHurry = 152
        };

        /// <summary>
        /// Only one task is defined, but ClientTasksCnt allows 32.
        /// </summary>
        public enum TaskID : int {
            RateTheGame = 0
        }
    }
}
