/*
 * Converts a GameClient's state to and from fixed-layout byte arrays, with one
 * serialize/deserialize pair per record group, a trimmed opponent snapshot, a semicolon text
 * format for embedded clients, OneSignal ID strings and invitation codes. The record serializers
 * allocate a buffer whose length comes from CONSTANTS and move one local cursor, idx, through the
 * Srlz helpers. Each DeSerialize partner must call the matching DeSrlz helpers in the same order
 * and widths, because the bytes carry no field markers or lengths. Multi-byte values go through
 * BitConverter, so writer and reader must share byte order. Deserializers fill an existing client,
 * so its arrays must already be allocated.
 */
using System;
using System.IO;


namespace ServerClientCommon
{
    /// <summary>
    /// Holds no state between calls. The only value passed along is the idx cursor, which each
    /// method declares locally and hands by ref to the helpers.
    /// </summary>
    static class Serialize
    {
        /// <summary>
        /// Writes the core account fields in a fixed order: ints take 4 bytes, byte fields 1, and
        /// each name char 2. If the writes run past DBBasicInfoLength, the byte index or CopyTo
        /// throws; the buffer is never grown.
        /// </summary>
        public static byte[] SerializeBasicInfo(GameClient client)
        {
            int idx = 0;
            byte[] b_basicInfo = new byte[CONSTANTS.DBBasicInfoLength];
            
            SrlzInt(b_basicInfo, client.ClientID, ref idx);
            SrlzInt(b_basicInfo, client.ClientCode, ref idx);
            // Enum values are narrowed to one byte here and cast back to their enum types by
            // DeSerializeBasicInfo.
            SrlzByte(b_basicInfo, (byte)client.ClientCond, ref idx);
            SrlzByte(b_basicInfo, (byte)client.ClientFlags, ref idx);
            SrlzByte(b_basicInfo, client.ProfilePicture, ref idx);
            
            // Always writes exactly ClientNameCnt chars, so the name occupies 2 × ClientNameCnt
            // bytes whatever its text, and client.Name must hold at least that many entries.
            for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
            {
                SrlzChar(b_basicInfo, client.Name[i], ref idx);
            }
            
            SrlzInt(b_basicInfo, client.ClanID, ref idx);
            SrlzInt(b_basicInfo, client.XP, ref idx);
            SrlzInt(b_basicInfo, client.Trophy, ref idx);
            SrlzInt(b_basicInfo, client.Money, ref idx);
            SrlzInt(b_basicInfo, client.Gold, ref idx);
            SrlzByte(b_basicInfo, client.RegionID, ref idx);
            SrlzInt(b_basicInfo, client.ShieldFinishTime, ref idx);
            SrlzInt(b_basicInfo, client.ActiveUntilTime, ref idx);
            

            return b_basicInfo;
        }
        
        /// <summary>
        /// Reads fields in exactly the order SerializeBasicInfo writes them. Moving or resizing a
        /// field on one side shifts every later field on the other.
        /// </summary>
        public static void DeSerializeBasicInfo(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            client.ClientID = DeSrlzInt(byteArray, ref idx);
            client.ClientCode = DeSrlzInt(byteArray, ref idx);
            client.ClientCond = (ClientCondition)DeSrlzByte(byteArray, ref idx);
            client.ClientFlags = (ClientFlags)DeSrlzByte(byteArray, ref idx);
            client.ProfilePicture = DeSrlzByte(byteArray, ref idx);
            // Overwrites Name in place slot by slot, so the array must already exist with at least
            // ClientNameCnt entries.
            for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
            {
                client.Name[i] = DeSrlzChar(byteArray, ref idx);
            }
            client.ClanID = DeSrlzInt(byteArray, ref idx);
            client.XP = DeSrlzInt(byteArray, ref idx);
            client.Trophy = DeSrlzInt(byteArray, ref idx);
            client.Money = DeSrlzInt(byteArray, ref idx);
            client.Gold = DeSrlzInt(byteArray, ref idx);
            client.RegionID = DeSrlzByte(byteArray, ref idx);
            client.ShieldFinishTime = DeSrlzInt(byteArray, ref idx);
            client.ActiveUntilTime = DeSrlzInt(byteArray, ref idx);
        }
        
        /// <summary>
        /// Serializes only ExtraInfo[0]; any other ExtraInfo entries are not part of this record.
        /// </summary>
        public static byte[] SerializeExtraInfo(GameClient client)
        {
            int idx = 0;
            byte[] b_additionalInfo = new byte[CONSTANTS.DBExtraInfoLength];
            
            SrlzShort(b_additionalInfo, client.ExtraInfo[0].BombPos.X, ref idx);
            SrlzShort(b_additionalInfo, client.ExtraInfo[0].BombPos.Y, ref idx);
            SrlzShort(b_additionalInfo, client.ExtraInfo[0].BombPos.Z, ref idx);
            SrlzShort(b_additionalInfo, client.ExtraInfo[0].SafePos.X, ref idx);
            SrlzShort(b_additionalInfo, client.ExtraInfo[0].SafePos.Y, ref idx);
            SrlzShort(b_additionalInfo, client.ExtraInfo[0].SafePos.Z, ref idx);
            SrlzInt(b_additionalInfo, client.ExtraInfo[0].EnergyTime, ref idx);
            // Counters are written as unsigned 2-byte values, so they range from 0 to 65535.
            SrlzUShort(b_additionalInfo, client.ExtraInfo[0].SuccesfulAttacks, ref idx);
            SrlzUShort(b_additionalInfo, client.ExtraInfo[0].SuccesfulDefences, ref idx);

            // Each single-player mission flag value is stored in one byte, ClientSnglPlyrCnt bytes
            // in all.
            for (int i = 0; i < CONSTANTS.ClientSnglPlyrCnt; i++)
            {
                SrlzByte(b_additionalInfo, (byte)client.ExtraInfo[0].SinglePlayerMissions[i], ref idx);
            }
            
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].WeaponSlot1, ref idx);
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].WeaponSlot2, ref idx);
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].EquiptSlot1, ref idx);
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].EquiptSlot2, ref idx);
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].KevlarPercent, ref idx);

            // Every task is a 4-byte int, so this block spans 4 × ClientTasksCnt bytes.
            for (int i = 0; i < CONSTANTS.ClientTasksCnt; i++)
            {
                SrlzInt(b_additionalInfo, client.ExtraInfo[0].Tasks[i], ref idx);
            }
            
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].ATM.Level, ref idx);
            SrlzByte(b_additionalInfo, (byte)client.ExtraInfo[0].ATM.Condition, ref idx);
            SrlzInt(b_additionalInfo, client.ExtraInfo[0].ATM.LastTime, ref idx);
            
            SrlzByte(b_additionalInfo, client.ExtraInfo[0].RewardDay, ref idx);
            SrlzInt(b_additionalInfo, client.ExtraInfo[0].RewardFinishTime, ref idx);
            
            // The 16 bytes are the raw form that OneSignalToString turns into dashed hex and
            // StringToOneSignal parses back.
            for (int i = 0; i < 16; i++)
            {
                SrlzByte(b_additionalInfo, client.ExtraInfo[0].OneSignalUserID[i], ref idx);
            }
           
            return b_additionalInfo;
        }
        
        
        /// <summary>
        /// Mirrors SerializeExtraInfo field for field and writes into ExtraInfo[0] in place, so
        /// that entry and its arrays must already exist.
        /// </summary>
        public static void DeSerializeExtraInfo(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            
            client.ExtraInfo[0].BombPos.X = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].BombPos.Y = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].BombPos.Z = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].SafePos.X = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].SafePos.Y = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].SafePos.Z = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].EnergyTime = DeSrlzInt(byteArray, ref idx);
            client.ExtraInfo[0].SuccesfulAttacks = DeSrlzUShort(byteArray, ref idx);
            client.ExtraInfo[0].SuccesfulDefences = DeSrlzUShort(byteArray, ref idx);
            
            for (int i = 0; i < CONSTANTS.ClientSnglPlyrCnt; i++)
            {
                client.ExtraInfo[0].SinglePlayerMissions[i] = (ClientSinglePlayerFlags)DeSrlzByte(byteArray, ref idx);
            }
            
            client.ExtraInfo[0].WeaponSlot1 = DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].WeaponSlot2 = DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].EquiptSlot1 = DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].EquiptSlot2 = DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].KevlarPercent = DeSrlzByte(byteArray, ref idx);
            
            for (int i = 0; i < CONSTANTS.ClientTasksCnt; i++)
            {
                client.ExtraInfo[0].Tasks[i] = DeSrlzInt(byteArray, ref idx);
            }
            
            client.ExtraInfo[0].ATM.Level = DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].ATM.Condition = (ClientItemCondition)DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].ATM.LastTime = DeSrlzInt(byteArray, ref idx);
            
            client.ExtraInfo[0].RewardDay = DeSrlzByte(byteArray, ref idx);
            client.ExtraInfo[0].RewardFinishTime = DeSrlzInt(byteArray, ref idx);
            
            for(int i = 0; i < 16; i++)
            {
                client.ExtraInfo[0].OneSignalUserID[i] = DeSrlzByte(byteArray, ref idx);
            }

        }
        
        /// <summary>
        /// Each tower record takes 1+1+1+1+2+2+2+1+4 = 15 bytes, so tower i starts at offset 15·i.
        /// The byte loop counter requires ClientTowersCnt to stay below 256.
        /// </summary>
        public static byte[] SerializeTowers(GameClient client)
        {
            int idx = 0;
            byte[] b_towers = new byte[CONSTANTS.DBTowersLength];
            ClientTower cTower;

            for (byte i = 0; i < CONSTANTS.ClientTowersCnt; i++)
            {
                cTower = client.Towers[i];
                SrlzByte(b_towers, (byte)cTower.ID, ref idx);
                SrlzByte(b_towers, cTower.Level, ref idx);
                SrlzByte(b_towers, (byte)cTower.Condition, ref idx);
                SrlzByte(b_towers, (byte)cTower.ExtraFlags, ref idx);
                SrlzShort(b_towers, cTower.Position.X, ref idx);
                SrlzShort(b_towers, cTower.Position.Y, ref idx);
                SrlzShort(b_towers, cTower.Position.Z, ref idx);
                SrlzByte(b_towers, cTower.Rotation, ref idx);
                SrlzInt(b_towers, cTower.LastTime, ref idx);
            }

            return b_towers;
        }
        
        
        /// <summary>
        /// Builds a new ClientTower for each slot and replaces the old one, so members not in the
        /// record come back as new ClientTower() sets them.
        /// </summary>
        public static void DeSerializeTowers(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientTower cTower;
            for (byte i = 0; i < CONSTANTS.ClientTowersCnt; i++)
            {
                cTower = new ClientTower();
                cTower.ID = (ClientTowerID)DeSrlzByte(byteArray, ref idx);
                cTower.Level = DeSrlzByte(byteArray, ref idx);
                cTower.Condition = (ClientItemCondition)DeSrlzByte(byteArray, ref idx);
                cTower.ExtraFlags = (ClientBuildingExtraFlags)DeSrlzByte(byteArray, ref idx);
                cTower.Position.X = DeSrlzShort(byteArray, ref idx);
                cTower.Position.Y = DeSrlzShort(byteArray, ref idx);
                cTower.Position.Z = DeSrlzShort(byteArray, ref idx);
                cTower.Rotation = DeSrlzByte(byteArray, ref idx);
                cTower.LastTime = DeSrlzInt(byteArray, ref idx);
                client.Towers[i] = cTower;
            }
        }
        
        /// <summary>
        /// Each trap record takes 1+1+1+2+2+2+1 = 10 bytes. Unlike towers, traps carry no Condition
        /// or LastTime.
        /// </summary>
        public static byte[] SerializeTraps(GameClient client)
        {
            int idx = 0;
            byte[] b_traps = new byte[CONSTANTS.DBTrapsLength];
            ClientTrap cTrap;
            
            for (byte i = 0; i < CONSTANTS.ClientTrapsCnt; i++)
            {
                cTrap = client.Traps[i];
                SrlzByte(b_traps, (byte)cTrap.ID, ref idx);
                SrlzByte(b_traps, cTrap.Level, ref idx);
                SrlzByte(b_traps, (byte)cTrap.ExtraFlags, ref idx);
                SrlzShort(b_traps, cTrap.Position.X, ref idx);
                SrlzShort(b_traps, cTrap.Position.Y, ref idx);
                SrlzShort(b_traps, cTrap.Position.Z, ref idx);
                SrlzByte(b_traps, cTrap.Rotation, ref idx);
            }

            return b_traps;
        }
        
        /// <summary>
        /// Replaces every trap slot with a fresh ClientTrap read in the same order as
        /// SerializeTraps.
        /// </summary>
        public static void DeSerializeTraps(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientTrap cTrap;
            for (byte i = 0; i < CONSTANTS.ClientTrapsCnt; i++)
            {
                cTrap = new ClientTrap();
                cTrap.ID = (ClientTrapID)DeSrlzByte(byteArray, ref idx);
                cTrap.Level = DeSrlzByte(byteArray, ref idx);
                cTrap.ExtraFlags = (ClientBuildingExtraFlags)DeSrlzByte(byteArray, ref idx);
                cTrap.Position.X = DeSrlzShort(byteArray, ref idx);
                cTrap.Position.Y = DeSrlzShort(byteArray, ref idx);
                cTrap.Position.Z = DeSrlzShort(byteArray, ref idx);
                cTrap.Rotation = DeSrlzByte(byteArray, ref idx);
                client.Traps[i] = cTrap;
            }
        }
        
        
        /// <summary>
        /// Each striker record takes 1+1+1+1+4 = 8 bytes; strikers are stored by slot index only,
        /// with no ID field.
        /// </summary>
        public static byte[] SerializeStrikers(GameClient client)
        {
            int idx = 0;
            byte[] b_strikers = new byte[CONSTANTS.DBStrikersLength];
            ClientStriker cStriker;
            
            for (byte i = 0; i < CONSTANTS.ClientStrikersCnt; i++)
            {
                cStriker = client.Strikers[i];
                SrlzByte(b_strikers, cStriker.RankLvl, ref idx);
                SrlzByte(b_strikers, cStriker.WeaponLvl, ref idx);
                SrlzByte(b_strikers, cStriker.KevlarLvl, ref idx);
                SrlzByte(b_strikers, (byte)cStriker.Condition, ref idx);
                SrlzInt(b_strikers, cStriker.LastTime, ref idx);
            }

            return b_strikers;
        }
        
        /// <summary>
        /// Replaces each striker slot with a newly built ClientStriker.
        /// </summary>
        public static void DeSerializeStrikers(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientStriker cStriker;
            for (byte i = 0; i < CONSTANTS.ClientStrikersCnt; i++)
            {
                cStriker = new ClientStriker();
                cStriker.RankLvl = DeSrlzByte(byteArray, ref idx);
                cStriker.WeaponLvl = DeSrlzByte(byteArray, ref idx);
                cStriker.KevlarLvl = DeSrlzByte(byteArray, ref idx);
                cStriker.Condition = (ClientItemCondition)DeSrlzByte(byteArray, ref idx);
                cStriker.LastTime = DeSrlzInt(byteArray, ref idx);
                client.Strikers[i] = cStriker;
            }
        }
        
         /// <summary>
         /// Each weapon record takes 1+1+4+4 = 10 bytes, with Ammo stored unsigned.
         /// </summary>
         public static byte[] SerializeWeapons(GameClient client)
        {
            int idx = 0;
            byte[] b_weapons = new byte[CONSTANTS.DBWeaponsLength];
            ClientWeapon cWeapon;
            
            for (byte i = 0; i < CONSTANTS.ClientWeaponsCnt; i++)
            {
                cWeapon = client.Weapons[i];
                SrlzByte(b_weapons, cWeapon.Level, ref idx);
                SrlzByte(b_weapons, (byte)cWeapon.Condition, ref idx);
                SrlzInt(b_weapons, cWeapon.LastTime, ref idx);
                SrlzUint(b_weapons, cWeapon.Ammo, ref idx);
            }

            return b_weapons;
        }
        
        /// <summary>
        /// Reads Ammo with DeSrlzUint to match the unsigned write; reading it as a signed int would
        /// change values above Int32.MaxValue.
        /// </summary>
        public static void DeSerializeWeapons(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientWeapon cWeapon;
            for (byte i = 0; i < CONSTANTS.ClientWeaponsCnt; i++)
            {
                cWeapon = new ClientWeapon();
                cWeapon.Level = DeSrlzByte(byteArray, ref idx);
                cWeapon.Condition = (ClientItemCondition)DeSrlzByte(byteArray, ref idx);
                cWeapon.LastTime = DeSrlzInt(byteArray, ref idx);
                cWeapon.Ammo = DeSrlzUint(byteArray, ref idx);
                client.Weapons[i] = cWeapon;
            }
        }
        
        /// <summary>
        /// Each equipment record takes 1+1+2+4 = 8 bytes. Count is a signed 2-byte value.
        /// </summary>
        public static byte[] SerializeEquipments(GameClient client)
        {
            int idx = 0;
            byte[] b_equipments = new byte[CONSTANTS.DBEquipmntsLength];
            ClientEquipment cEquipment;

            for (byte i = 0; i < CONSTANTS.ClientEquipmntCnt; i++)
            {
                cEquipment = client.Equipments[i];
                SrlzByte(b_equipments, cEquipment.Level, ref idx);
                SrlzByte(b_equipments, (byte)cEquipment.Condition, ref idx);
                SrlzShort(b_equipments, cEquipment.Count, ref idx);
                SrlzInt(b_equipments, cEquipment.LastTime, ref idx);
            }

            return b_equipments;
        }
        
        /// <summary>
        /// Replaces each equipment slot with a new ClientEquipment, reading Count as a signed short
        /// to match the writer.
        /// </summary>
        public static void DeSerializeEquipments(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientEquipment cEquipment;
            for (byte i = 0; i < CONSTANTS.ClientEquipmntCnt; i++)
            {
                cEquipment = new ClientEquipment();
                cEquipment.Level = DeSrlzByte(byteArray, ref idx);
                cEquipment.Condition = (ClientItemCondition)DeSrlzByte(byteArray, ref idx);
                cEquipment.Count = DeSrlzShort(byteArray, ref idx);
                cEquipment.LastTime = DeSrlzInt(byteArray, ref idx);
                client.Equipments[i] = cEquipment;
            }
        }
        
        /// <summary>
        /// Each region record takes 1+4 = 5 bytes: condition, then LastTime.
        /// </summary>
        public static byte[] SerializeRegions(GameClient client)
        {
            int idx = 0;
            byte[] b_regions = new byte[CONSTANTS.DBRegionLength];
            ClientRegion cRegion;

            for (byte i = 0; i < CONSTANTS.ClientRegionsCnt; i++)
            {
                cRegion = client.Regions[i];
                SrlzByte(b_regions, (byte)cRegion.Condition, ref idx);
                SrlzInt(b_regions, cRegion.LastTime, ref idx);
            }

            return b_regions;
        }
        
        /// <summary>
        /// Replaces each region slot with a new ClientRegion built from its 5-byte record.
        /// </summary>
        public static void DeSerializeRegions(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientRegion cRegion;
            for (byte i = 0; i < CONSTANTS.ClientRegionsCnt; i++)
            {
                cRegion = new ClientRegion();
                cRegion.Condition = (ClientItemCondition)DeSrlzByte(byteArray, ref idx);
                cRegion.LastTime = DeSrlzInt(byteArray, ref idx);
                client.Regions[i] = cRegion;
            }
        }


        /// <summary>
        /// Each log record takes 4+6+1+4+1+4+4+1 = 25 bytes: reply id, three bot id/level pairs,
        /// percent, attacker id, trophy change, money change, attack time, revenged byte.
        /// TrophyChange is a single byte, so it ranges from 0 to 255.
        /// </summary>
        public static byte[] SerializeDefendLogs(GameClient client)
        {
            int idx = 0;
            byte[] b_defendLogs = new byte[CONSTANTS.DBDefendLogsLength];
            ClientMessageLogs messageLog;

            for (byte i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
            {
                messageLog = client.DefenceLogs[i];
                SrlzInt(b_defendLogs, messageLog.ReplyID, ref idx);
                SrlzByte(b_defendLogs, messageLog.FstBot.ID, ref idx);
                SrlzByte(b_defendLogs, messageLog.FstBot.Level, ref idx);
                SrlzByte(b_defendLogs, messageLog.SecBot.ID, ref idx);
                SrlzByte(b_defendLogs, messageLog.SecBot.Level, ref idx);
                SrlzByte(b_defendLogs, messageLog.ThrBot.ID, ref idx);
                SrlzByte(b_defendLogs, messageLog.ThrBot.Level, ref idx);
                SrlzByte(b_defendLogs, messageLog.Percent, ref idx);
                SrlzInt(b_defendLogs, messageLog.AttackerClientID, ref idx);
                SrlzByte(b_defendLogs, messageLog.TrophyChange, ref idx);
                SrlzInt(b_defendLogs, messageLog.MoneyChange, ref idx);
                SrlzInt(b_defendLogs, messageLog.AttackTime, ref idx);
                SrlzByte(b_defendLogs, messageLog.Revenged, ref idx);
            }

            return b_defendLogs;
        }
        
        /// <summary>
        /// Rebuilds each defence log from its 25-byte record in the writer's order and replaces the
        /// slot.
        /// </summary>
        public static void DeSerializeDefendLogs(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            ClientMessageLogs messageLog;
            for (byte i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
            {
                messageLog = new ClientMessageLogs();
                messageLog.ReplyID = DeSrlzInt(byteArray, ref idx);
                messageLog.FstBot.ID = DeSrlzByte(byteArray, ref idx);
                messageLog.FstBot.Level = DeSrlzByte(byteArray, ref idx);
                messageLog.SecBot.ID = DeSrlzByte(byteArray, ref idx);
                messageLog.SecBot.Level = DeSrlzByte(byteArray, ref idx);
                messageLog.ThrBot.ID = DeSrlzByte(byteArray, ref idx);
                messageLog.ThrBot.Level = DeSrlzByte(byteArray, ref idx);
                messageLog.Percent = DeSrlzByte(byteArray, ref idx);
                messageLog.AttackerClientID = DeSrlzInt(byteArray, ref idx);
                messageLog.TrophyChange = DeSrlzByte(byteArray, ref idx);
                messageLog.MoneyChange = DeSrlzInt(byteArray, ref idx);
                messageLog.AttackTime = DeSrlzInt(byteArray, ref idx);
                messageLog.Revenged = DeSrlzByte(byteArray, ref idx);
                client.DefenceLogs[i] = messageLog;
            }
        }
        
        public static byte[] SerializeAttackLogs(GameClient client)
        {
            int idx = 0;
            byte[] b_attackLogs = new byte[CONSTANTS.DBAttackLogsLength];
            ClientMessageLogs messageLog;

            for (byte i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
            {
                messageLog = client.AttackLogs[i];
            }
            
            return b_attackLogs;
        }
        
        /// <summary>
        /// Ignores byteArray and resets every attack log slot to default(ClientMessageLogs).
        /// </summary>
        public static void DeSerializeAttackLogs(byte[] byteArray, GameClient client)
        {
            int idx = 0;
            for (byte i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
            {
                client.AttackLogs[i] = default(ClientMessageLogs);
            }
        }
        
        /// <summary>
        /// Builds the view of a player as seen by an opponent: id, name, OneSignal bytes, money,
        /// trophies, region, a 9-byte entry per tower and per trap, bomb and safe positions, and
        /// finally defendLogID. Condition, LastTime and ExtraFlags are left out.
        /// </summary>
        public static byte[] SerializeInfoAsOpponent(GameClient client, byte defendLogID)
        {
            int idx = 0;
            byte[] b_opponent = new byte[443];
            
            SrlzByte(b_opponent, (byte)0, ref idx);//0 to make sure reading this offset of data will get nothing as long as there are no reading caused by logical error 
            SrlzInt(b_opponent, client.ClientID, ref idx);
            for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
            {
                SrlzChar(b_opponent, client.Name[i], ref idx);
            }
            for (int i = 0; i < 16; i++)
            {
                SrlzByte(b_opponent, client.ExtraInfo[0].OneSignalUserID[i], ref idx);
            }
            SrlzInt(b_opponent, client.Money, ref idx);
            SrlzInt(b_opponent, client.Trophy, ref idx);
            SrlzByte(b_opponent, client.RegionID, ref idx);
            for (int i = 0; i < CONSTANTS.ClientTowersCnt; i++)
            {
                // A building for which masking ExtraFlags with Repairing gives 1 is written with
                // ID None. Its level, position and rotation are still written, so every entry
                // keeps the same size.
                if ((byte)((byte)client.Towers[i].ExtraFlags & (byte)ClientBuildingExtraFlags.Repairing) == 1)
                {
                    SrlzByte(b_opponent, (byte)ClientTowerID.None, ref idx);
                }
                else
                {
                    SrlzByte(b_opponent, (byte)client.Towers[i].ID, ref idx);
                }
                SrlzByte(b_opponent, client.Towers[i].Level, ref idx);
                SrlzShort(b_opponent, client.Towers[i].Position.X, ref idx);
                SrlzShort(b_opponent, client.Towers[i].Position.Y, ref idx);
                SrlzShort(b_opponent, client.Towers[i].Position.Z, ref idx);
                SrlzByte(b_opponent, client.Towers[i].Rotation, ref idx);
            }
            for (int i = 0; i < CONSTANTS.ClientTrapsCnt; i++)
            {
                if ((byte)((byte)client.Traps[i].ExtraFlags & (byte)ClientBuildingExtraFlags.Repairing) == 1)
                {
                    SrlzByte(b_opponent, (byte)ClientTrapID.None, ref idx);
                }
                else
                {
                    SrlzByte(b_opponent, (byte)client.Traps[i].ID, ref idx);
                }
                SrlzByte(b_opponent, client.Traps[i].Level, ref idx);
                SrlzShort(b_opponent, client.Traps[i].Position.X, ref idx);
                SrlzShort(b_opponent, client.Traps[i].Position.Y, ref idx);
                SrlzShort(b_opponent, client.Traps[i].Position.Z, ref idx);
                SrlzByte(b_opponent, client.Traps[i].Rotation, ref idx);
            }
            SrlzShort(b_opponent, client.ExtraInfo[0].BombPos.X, ref idx);
            SrlzShort(b_opponent, client.ExtraInfo[0].BombPos.Y, ref idx);
            SrlzShort(b_opponent, client.ExtraInfo[0].BombPos.Z, ref idx);
            SrlzShort(b_opponent, client.ExtraInfo[0].SafePos.X, ref idx);
            SrlzShort(b_opponent, client.ExtraInfo[0].SafePos.Y, ref idx);
            SrlzShort(b_opponent, client.ExtraInfo[0].SafePos.Z, ref idx);
            // The last byte is the defence log id; DeSerializeInfoAsOpponent returns it.
            SrlzByte(b_opponent, defendLogID, ref idx);
            return b_opponent;
        }

        /// <summary>
        /// Starts at offset 1 to skip the marker byte SerializeInfoAsOpponent puts first. Towers
        /// and traps are updated in place rather than replaced, so the existing entries keep their
        /// Condition, ExtraFlags and LastTime.
        /// </summary>
        public static byte DeSerializeInfoAsOpponent(byte[] byteArray, GameClient client)
        {
            int idx = 1;
            client.ClientID = DeSrlzInt(byteArray, ref idx);
            for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
            {
                client.Name[i] = DeSrlzChar(byteArray, ref idx);
            }
            for (int i = 0; i < 16; i++)
            {
                client.ExtraInfo[0].OneSignalUserID[i] = DeSrlzByte(byteArray, ref idx);
            }
            client.Money = DeSrlzInt(byteArray, ref idx);
            client.Trophy = DeSrlzInt(byteArray, ref idx);
            client.RegionID = DeSrlzByte(byteArray, ref idx);
            for (int i = 0; i < CONSTANTS.ClientTowersCnt; i++)
            {
                client.Towers[i].ID = (ClientTowerID)DeSrlzByte(byteArray, ref idx);
                client.Towers[i].Level = DeSrlzByte(byteArray, ref idx);
                client.Towers[i].Position.X = DeSrlzShort(byteArray, ref idx);
                client.Towers[i].Position.Y = DeSrlzShort(byteArray, ref idx);
                client.Towers[i].Position.Z = DeSrlzShort(byteArray, ref idx);
                client.Towers[i].Rotation = DeSrlzByte(byteArray, ref idx);
            }
            for (int i = 0; i < CONSTANTS.ClientTrapsCnt; i++)
            {
                client.Traps[i].ID = (ClientTrapID)DeSrlzByte(byteArray, ref idx);
                client.Traps[i].Level = DeSrlzByte(byteArray, ref idx);
                client.Traps[i].Position.X = DeSrlzShort(byteArray, ref idx);
                client.Traps[i].Position.Y = DeSrlzShort(byteArray, ref idx);
                client.Traps[i].Position.Z = DeSrlzShort(byteArray, ref idx);
                client.Traps[i].Rotation = DeSrlzByte(byteArray, ref idx);
            }
            client.ExtraInfo[0].BombPos.X = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].BombPos.Y = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].BombPos.Z = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].SafePos.X = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].SafePos.Y = DeSrlzShort(byteArray, ref idx);
            client.ExtraInfo[0].SafePos.Z = DeSrlzShort(byteArray, ref idx);
            // Returns the trailing defendLogID byte; the rest of the snapshot goes into the
            // client.
            return DeSrlzByte(byteArray, ref idx); 
        }
        
        /// <summary>
        /// Writes a text layout: a Trophy line, a RegionID line, BombPos and SafePos lines, then
        /// one line per tower. Labels and values alternate, separated by ';'. Trophy is taken as an
        /// already formatted string, not read from embedClient.
        /// </summary>
        public static void SaveEmbedClientToASCII( string trophy, GameClient embedClient, StreamWriter sw)
        {
            sw.WriteLine(String.Format("Trophy;{0};", trophy));
            sw.WriteLine(String.Format("RegionID;{0};", embedClient.RegionID));
            sw.WriteLine(String.Format("BombPos;{0};{1};{2};", embedClient.ExtraInfo[0].BombPos.X, embedClient.ExtraInfo[0].BombPos.Y, embedClient.ExtraInfo[0].BombPos.Z));
            sw.WriteLine(String.Format("SafePos;{0};{1};{2};", embedClient.ExtraInfo[0].SafePos.X, embedClient.ExtraInfo[0].SafePos.Y, embedClient.ExtraInfo[0].SafePos.Z));
            // A tower line splits on ';' into label/value positions: 0 TowerID, 1 id, 2 Level, 3
            // level, 4 "Pos & Rot", 5–7 x y z, 8 rotation, 9 Extra, 10 flags.
            // LoadEmbedClientFromASCII reads those same indices.
            for (int i = 0; i < CONSTANTS.ClientTowersCnt; ++i)
            {
                // Uses the same Repairing test as the opponent snapshot: such a tower is saved
                // with ID None, but its flags are still written in the Extra field.
                if((byte)((byte)embedClient.Towers[i].ExtraFlags & (byte)ClientBuildingExtraFlags.Repairing) == 1)
                {
                    sw.Write(String.Format("TowerID;{0};", (byte)ClientTowerID.None));
                }
                else
                {
                    sw.Write(String.Format("TowerID;{0};", (byte)embedClient.Towers[i].ID));
                }
                sw.Write(String.Format("Level;{0};", embedClient.Towers[i].Level));
                sw.Write(String.Format("Pos & Rot;{0};{1};{2};{3};", embedClient.Towers[i].Position.X, embedClient.Towers[i].Position.Y, embedClient.Towers[i].Position.Z, embedClient.Towers[i].Rotation));
                sw.WriteLine(String.Format("Extra;{0};", (byte)embedClient.Towers[i].ExtraFlags));
            }
        }
        
        /// <summary>
        /// Parses the layout SaveEmbedClientToASCII writes, relying on line position rather than
        /// labels. A missing line or field throws IndexOutOfRangeException, and a non-numeric value
        /// throws FormatException from Parse.
        /// </summary>
        public static void LoadEmbedClientFromASCII(GameClient embedClient, string clientFileString)
        {
            // Called before any write to ExtraInfo[0] below.
            embedClient.AllocateAdditionalInfo();
           
            // The loaded client gets ClientID -1 instead of a stored id, because the text format
            // carries none.
            embedClient.ClientID = -1;
            var lineSeparators = new char[] { '\n' };
            // Splits only on '\n'. If lines end in "\r\n", the '\r' falls after the final ';' into
            // a field that is never parsed.
            string[] lines = clientFileString.Split(lineSeparators);
            string[] substr;
            var fieldSeparators = new char[] { ';' };
            substr = lines[0].Split(fieldSeparators);
            embedClient.Trophy = Int32.Parse(substr[1]);
                               
            substr = lines[1].Split(fieldSeparators);
            embedClient.RegionID = byte.Parse(substr[1]);
            
            substr = lines[2].Split(fieldSeparators);
            embedClient.ExtraInfo[0].BombPos.X = Int16.Parse(substr[1]);
            embedClient.ExtraInfo[0].BombPos.Y = Int16.Parse(substr[2]);
            embedClient.ExtraInfo[0].BombPos.Z = Int16.Parse(substr[3]);
            
            substr = lines[3].Split(fieldSeparators);
            embedClient.ExtraInfo[0].SafePos.X = Int16.Parse(substr[1]);
            embedClient.ExtraInfo[0].SafePos.Y = Int16.Parse(substr[2]);
            embedClient.ExtraInfo[0].SafePos.Z = Int16.Parse(substr[3]);
            
            for (int i = 0; i < CONSTANTS.ClientTowersCnt; ++i)
            {
                substr = lines[i + 4].Split(fieldSeparators);
                embedClient.Towers[i].ID = (ClientTowerID)(byte.Parse(substr[1]));
                embedClient.Towers[i].Level = byte.Parse(substr[3]);
                embedClient.Towers[i].Position.X = Int16.Parse(substr[5]);
                embedClient.Towers[i].Position.Y = Int16.Parse(substr[6]);
                embedClient.Towers[i].Position.Z = Int16.Parse(substr[7]);
                embedClient.Towers[i].Rotation = byte.Parse(substr[8]);
                embedClient.Towers[i].ExtraFlags = (ClientBuildingExtraFlags)(byte.Parse(substr[10]));
            }
        }


        #region OneSignalID
        /// <summary>
        /// Formats 16 bytes as lowercase hex in 8-4-4-4-12 digit groups joined by '-', which gives
        /// 36 characters. Each byte becomes two digits through {0:x2}, for example 10 becomes "0a".
        /// The array must hold at least 16 bytes.
        /// </summary>
        public static string OneSignalToString( byte[] OneSignalUserID )
        {
            string OneSignalID = string.Empty;
            for ( int i = 0 ; i < 4 ; i++ ) {
                OneSignalID += string.Format( "{0:x2}" , OneSignalUserID[i] );
            }
            OneSignalID += "-";
            for ( int i = 4 ; i < 6 ; i++ ) {
                OneSignalID += string.Format( "{0:x2}" , OneSignalUserID[i] );
            }
            OneSignalID += "-";
            for ( int i = 6 ; i < 8 ; i++ ) {
                OneSignalID += string.Format( "{0:x2}" , OneSignalUserID[i] );
            }
            OneSignalID += "-";
            for ( int i = 8 ; i < 10 ; i++ ) {
                OneSignalID += string.Format( "{0:x2}" , OneSignalUserID[i] );
            }
            OneSignalID += "-";
            for ( int i = 10 ; i < 16 ; i++ ) {
                OneSignalID += string.Format( "{0:x2}" , OneSignalUserID[i] );
            }

            return OneSignalID;
        }

        /// <summary>
        /// Reverses OneSignalToString. A string shorter than 36 characters returns the freshly
        /// allocated 16-byte array without parsing.
        /// </summary>
        public static byte[] StringToOneSignal( string OneSignalUserID )
        {
            byte[] oneSignalID = new byte[16];
            if ( OneSignalUserID.Length < 36 ) {return oneSignalID;}
            // Removes the characters at 23, 18, 13 and 8 from the highest index down, so each
            // removal leaves the earlier positions unchanged. This leaves 32 hex digits when the
            // input has the dashed form.
            OneSignalUserID = OneSignalUserID.Remove( 23 , 1 );
            OneSignalUserID = OneSignalUserID.Remove( 18 , 1 );
            OneSignalUserID = OneSignalUserID.Remove( 13 , 1 );
            OneSignalUserID = OneSignalUserID.Remove( 8 , 1 );

            // Byte i comes from characters 2i and 2i+1 parsed in base 16, for example "ab" gives
            // 171. A non-hex pair makes Convert.ToInt32 throw FormatException.
            for ( int i = 0 ; i < 16 ; i++ ) {
                oneSignalID[i] = (byte)Convert.ToInt32( string.Format( "{0}{1}",
                    OneSignalUserID[i * 2] , OneSignalUserID[i * 2 + 1] ) , 16 );
            }
            return oneSignalID;
        }
        #endregion OneSignalID

        /// <summary>
        /// Turns an id into '#' followed by six base-36 symbols: five mixed digits and one
        /// checksum. Ids from 0 to 36^5 − 1 (60,466,175) give five digits each in 0–35 and
        /// round-trip through InvitationCodeToClientID. Example: id 0 gives codes 5, 20, 16, 8, 15,
        /// 35, written as "#5kg8fz".
        /// </summary>
        public static string ClientIDToInvitationCode(Int32 id)
        {
            int[] inv_code = new int[5];
            int len = inv_code.Length;
            int b = 36;
            Int32 tempID = id;
            int p;
            // Extracts digits most significant first: i = 0 divides by 36^4 = 1,679,616 and i = 4
            // by 36^0 = 1, each step keeping the remainder for the next.
            for (int i = 0; i < len; i++ )
            {
                p = PowerInt(b, len - i - 1);
                inv_code[i] = tempID / p;
                tempID = tempID % p;
            }
            int[] code = new int[len + 1];
            // Each code digit mixes several id digits, and each of the first five adds exactly one
            // digit with coefficient 1 that the decoder can solve for. This makes the mapping
            // reversible mod 36.
            code[0] = (inv_code[4] + 5) % b;
            code[1] = (inv_code[4] * 7 + inv_code[3] + 20) % b;
            code[2] = (inv_code[3] * 2 + inv_code[1] + inv_code[4] * 7 + 16) % b;
            code[3] = (inv_code[4] + inv_code[3] + inv_code[2] + 8) % b;
            code[4] = (inv_code[0] + inv_code[3] + inv_code[4] * 2 + 51) % b;
            // The checksum weights the five code digits by 1, 4, 1, 3 and 6; for id 0 that is
            // (5+80+16+24+90) mod 36 = 35.
            code[5] = (code[0] + 4 * code[1] + code[2] + 3 * code[3] + 6 * code[4]) % b;
            string InvCode = "#";
            for (int i = 0; i < code.Length; i++)
            {
                InvCode += CodeToChar(code[i]);
            }
            return InvCode;
        }

        /// <summary>
        /// Returns -1 for anything that is not exactly seven characters or fails the checksum;
        /// otherwise it rebuilds the id.
        /// </summary>
        public static Int32 InvitationCodeToClientID(string invCode)
        {
            int[] inv_code = new int[5];
            int b = 36;
            int p;
            if (invCode.Length != 7)
            {
                return -1;
            }
            int[] code = new int[inv_code.Length + 1];
            // Skips index 0, the '#' prefix, without checking what character it is.
            for (int i = 1; i < invCode.Length; i++)
            {
                code[i - 1] = CharToCode(invCode[i]);
            }
            if (code[5] != (code[0] + 4 * code[1] + code[2] + 3 * code[3] + 6 * code[4]) % b)
            {
                return -1;
            }
            // The order is required: digit 4 comes from code[0] alone, digit 3 needs digit 4, and
            // digits 1, 2 and 0 need both. Each step undoes one line of the encoder.
            inv_code[4] = (code[0] - 5) % b;
            inv_code[3] = (code[1] - inv_code[4] * 7 - 20) % b;
            inv_code[1] = (code[2] - inv_code[3] * 2 - inv_code[4] * 7 - 16) % b;
            inv_code[2] = (code[3] - inv_code[4] - inv_code[3] - 8) % b;
            inv_code[0] = (code[4] - inv_code[3] - inv_code[4] * 2 - 51) % b;
            // C#'s % keeps the sign of the dividend, so results can be negative. For example,
            // code[0] = 2 gives (2−5) % 36 = −3, and adding 36 before the second % brings it to
            // 33.
            for (int i = 0; i < inv_code.Length; i++)
            {
                inv_code[i] = (inv_code[i] + b) % b;
            }
            Int32 retV = 0;
            // Reassembles the base-36 digits with the same place values the encoder used, so
            // "#5kg8fz" gives back 0.
            for (int i = 0; i < inv_code.Length; i++)
            {
                p = PowerInt(b, inv_code.Length - i - 1);
                retV += inv_code[i] * p;
            }
            return retV;
        }

        /// <summary>
        /// Maps 0–9 to '0'–'9' (offset 48) and 10–35 to 'a'–'z' (offset 87, so 10 becomes 97, 'a').
        /// </summary>
        private static string CodeToChar(int code)
        {
            byte ch = 0;
            if (code < 10)
            {
                ch = (byte)(code + 48);
            }
            else
            {
                ch = (byte)(code + 87);
            }
            return System.Text.Encoding.ASCII.GetString(new byte[] { ch }, 0, 1);
        }

        /// <summary>
        /// Inverts CodeToChar. Only digits and lowercase letters land in 0–35, the range CodeToChar
        /// produces.
        /// </summary>
        private static int CharToCode(char ch)
        {
            int code = (int)ch;
            if (code <= 57)
            {
                code -= 48;
            }
            else
            {
                code -= 87;
            }
            return code;
        }

        #region Serialize and DeSerialize

        /// <summary>
        /// Each Srlz helper writes its value at idx and advances idx by its width in bytes, so
        /// consecutive calls pack fields with no gaps.
        /// </summary>
        public static void SrlzByte(byte[] byteArray, byte clientVar, ref int idx)
        {
            byteArray[idx] = clientVar;
            idx++;
        }

        /// <summary>
        /// A char is written as its 2-byte UTF-16 code unit, not as a single ASCII byte.
        /// </summary>
        public static void SrlzChar(byte[] byteArray, char clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 2;
        }

        /// <summary>
        /// Unsigned and signed shorts both take 2 bytes; only the reader's choice of DeSrlz helper
        /// decides how bit patterns above 32767 are read.
        /// </summary>
        public static void SrlzUShort(byte[] byteArray, ushort clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 2;
        }

        public static void SrlzShort(byte[] byteArray, short clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 2;
        }

        /// <summary>
        /// 4-byte unsigned write; pair it with DeSrlzUint so large values keep their meaning.
        /// </summary>
        public static void SrlzUint(byte[] byteArray, uint clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 4;
        }

        /// <summary>
        /// 4-byte write in the machine byte order BitConverter uses.
        /// </summary>
        public static void SrlzInt(byte[] byteArray, int clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 4;
        }

        /// <summary>
        /// 8-byte writes for 64-bit values advance idx by 8.
        /// </summary>
        public static void SrlzULong(byte[] byteArray, ulong clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 8;
        }

        public static void SrlzLong(byte[] byteArray, long clientVar, ref int idx)
        {
            BitConverter.GetBytes(clientVar).CopyTo(byteArray, idx);
            idx += 8;
        }

        /// <summary>
        /// Each DeSrlz helper moves idx past its field first and then reads from idx minus the
        /// width. The result is the same position as reading first, but idx has already moved if
        /// the read throws.
        /// </summary>
        public static byte DeSrlzByte(byte[] byteArray, ref int idx)
        {
            idx++;
            return byteArray[idx - 1];
        }

        /// <summary>
        /// Reads the 2-byte UTF-16 unit that SrlzChar wrote.
        /// </summary>
        public static char DeSrlzChar(byte[] byteArray, ref int idx)
        {
            idx += 2;
            return BitConverter.ToChar(byteArray, idx - 2);
        }

        public static UInt16 DeSrlzUShort(byte[] byteArray, ref int idx)
        {
            idx += 2;
            return BitConverter.ToUInt16(byteArray, idx - 2);
        }

        /// <summary>
        /// Signed 2-byte read, pairing with SrlzShort for positions and counts.
        /// </summary>
        public static Int16 DeSrlzShort(byte[] byteArray, ref int idx)
        {
            idx += 2;
            return BitConverter.ToInt16(byteArray, idx - 2);
        }

        public static UInt32 DeSrlzUint(byte[] byteArray, ref int idx)
        {
            idx += 4;
            return BitConverter.ToUInt32(byteArray, idx - 4);
        }

        /// <summary>
        /// 4-byte signed read, used for ids, currencies and the LastTime values.
        /// </summary>
        public static Int32 DeSrlzInt(byte[] byteArray, ref int idx)
        {
            idx += 4;
            return BitConverter.ToInt32(byteArray, idx - 4);
        }

        public static UInt64 DeSrlzUlong(byte[] byteArray, ref int idx)
        {
            idx += 8;
            return BitConverter.ToUInt64(byteArray, idx - 8);
        }

        public static Int64 DeSrlzLong(byte[] byteArray, ref int idx)
        {
            idx += 8;
            return BitConverter.ToInt64(byteArray, idx - 8);
        }

        #endregion Serialize and DeSerialize

        #region Helper Functions

        /// <summary>
        /// Computes a^p by repeated multiplication; p = 0 or any negative p returns 1. No overflow
        /// check is made; here it is called only with base 36 and exponents 0 to 4, the largest
        /// being 1,679,616.
        /// </summary>
        public static int PowerInt(int a, int p)
        {
            int r = 1;
            for (int i = 0; i < p; i++)
            {
                r *= a;
            }
            return r;
        }

        #endregion Helper Functions
    }
}
