/*
 * Checks the client data layer without the engine: byte round trips of each section of a
 * GameClient through Serialize, the reduced opponent blob and the ASCII base format, the CRC16
 * checksum, and the rules and table sizes in Database. FilledClient gives one client with a
 * distinct, mostly nonzero value in the fields it sets, among them negative, large and high-index
 * entries. A field that a serializer drops, swaps or narrows then shows up as a mismatch. The
 * shipped base files are read from a Data folder beside the test binary.
 */
using System;
using System.IO;
using System.Text;
using ServerClientCommon;
using Xunit;

public class DataTests
{
    static GameClient FilledClient()
    {
        GameClient c = new GameClient();
        c.AllocateAdditionalInfo();
        c.ClientID = 1234; c.ClientCode = -99; c.ClientCond = ClientCondition.Free; c.ProfilePicture = 3;
        "Rostam".CopyTo(0, c.Name, 0, 6);
        c.ClanID = 7; c.XP = 350; c.Trophy = 510; c.Money = 12345; c.Gold = 67; c.RegionID = 2;
        c.ShieldFinishTime = 1000; c.ActiveUntilTime = 2000;
        ClientExtraInfo e = c.ExtraInfo[0];
        e.BombPos = new ClientBuildingPos { X = 1, Y = 2, Z = 3 };
        e.SafePos = new ClientBuildingPos { X = 9999, Y = 0, Z = 10000 };
        // 65535 is the largest 16-bit unsigned value, so a smaller encoding would not bring it
        // back.
        e.EnergyTime = 555; e.SuccesfulAttacks = 4; e.SuccesfulDefences = 65535;
        e.SinglePlayerMissions[149] = ClientSinglePlayerFlags.LootTaken | ClientSinglePlayerFlags.Star3;
        e.WeaponSlot1 = 4; e.WeaponSlot2 = 1; e.EquiptSlot1 = 2; e.EquiptSlot2 = 3; e.KevlarPercent = 80;
        // −1 sets every bit of the int, and index 31 is checked along with index 0.
        e.Tasks[0] = (int)ClientTasksFlags.InviteRedeem; e.Tasks[31] = -1;
        e.ATM = new ClientATM { Level = 2, Condition = ClientItemCondition.Upgrading, LastTime = 4242 };
        e.RewardDay = 5; e.RewardFinishTime = 777; e.OneSignalUserID[15] = 0xAB;
        c.ExtraInfo[0] = e;
        for (int i = 0; i < 20; i++)
        {
            // Odd indexes get flag value 1; the opponent and ASCII checks below expect exactly
            // these towers to come back as no tower.
            c.Towers[i] = new ClientTower { ID = (ClientTowerID)(i % 6), Level = (byte)i, Condition = ClientItemCondition.Ready,
                ExtraFlags = (ClientBuildingExtraFlags)(i % 2), Position = new ClientBuildingPos { X = (short)(i * 100), Y = 5, Z = (short)(i * 300) },
                Rotation = (byte)(i * 10), LastTime = i * 1000 };
            c.Traps[i] = new ClientTrap { ID = ClientTrapID.None, Level = (byte)(i + 1), ExtraFlags = ClientBuildingExtraFlags.Repairing,
                Position = new ClientBuildingPos { X = (short)i, Y = 1, Z = 2 }, Rotation = 9 };
            // i − 5 makes the first five counts negative, −5 to −1.
            c.Equipments[i] = new ClientEquipment { Level = 1, Condition = ClientItemCondition.Upgrading, Count = (short)(i - 5), LastTime = i };
        }
        for (int i = 0; i < 10; i++)
        {
            c.Strikers[i] = new ClientStriker { RankLvl = (byte)i, WeaponLvl = 2, KevlarLvl = 3, Condition = ClientItemCondition.Healing, LastTime = -i };
            c.Regions[i] = new ClientRegion { Condition = (ClientItemCondition)(i % 3), LastTime = i * 7 };
        }
        // Ammo starts at 2000000, beyond any 16-bit range, so a narrowed field would show.
        for (int i = 0; i < CONSTANTS.ClientWeaponsCnt; i++)
            c.Weapons[i] = new ClientWeapon { Level = (byte)(i % 6), Condition = ClientItemCondition.Ready, LastTime = i, Ammo = 2000000u + (uint)i };
        // AttackerClientID −1 at index 14 and the negative MoneyChange check that signed values
        // survive in the logs.
        for (int i = 0; i < CONSTANTS.ClientMessagesCnt; i++)
            c.DefenceLogs[i] = new ClientMessageLogs { ReplyID = i, FstBot = new ClientLogBot { ID = 1, Level = 2 }, SecBot = new ClientLogBot { ID = 3, Level = 4 },
                ThrBot = new ClientLogBot { ID = 0, Level = 0 }, Percent = 61, AttackerClientID = i == 14 ? -1 : i * 11, TrophyChange = 128 - 12,
                MoneyChange = -500, AttackTime = 31536000, Revenged = 1 };
        return c;
    }

    /// <summary>
    /// Compares the lengths first, then element by element, so a failure reports the first pair
    /// that differs.
    /// </summary>
    static void Same<T>(T[] expected, T[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], actual[i]);
    }

    [Fact]
    public void Serialize_EachSectionRoundTrips()
    {
        GameClient src = FilledClient();
        GameClient dst = new GameClient();
        dst.AllocateAdditionalInfo();

        // Each section is written and read back on its own, into a separate client.
        Serialize.DeSerializeBasicInfo(Serialize.SerializeBasicInfo(src), dst);
        Serialize.DeSerializeExtraInfo(Serialize.SerializeExtraInfo(src), dst);
        Serialize.DeSerializeTowers(Serialize.SerializeTowers(src), dst);
        Serialize.DeSerializeTraps(Serialize.SerializeTraps(src), dst);
        Serialize.DeSerializeStrikers(Serialize.SerializeStrikers(src), dst);
        Serialize.DeSerializeWeapons(Serialize.SerializeWeapons(src), dst);
        Serialize.DeSerializeEquipments(Serialize.SerializeEquipments(src), dst);
        Serialize.DeSerializeRegions(Serialize.SerializeRegions(src), dst);
        Serialize.DeSerializeDefendLogs(Serialize.SerializeDefendLogs(src), dst);

        // Assert.Equal on two object arrays compares them element by element; new string over the
        // whole Name array also compares its unused zero chars.
        Assert.Equal(new object[] { src.ClientID, src.ClientCode, src.ClientCond, src.ProfilePicture, new string(src.Name), src.ClanID, src.XP,
                src.Trophy, src.Money, src.Gold, src.RegionID, src.ShieldFinishTime, src.ActiveUntilTime },
            new object[] { dst.ClientID, dst.ClientCode, dst.ClientCond, dst.ProfilePicture, new string(dst.Name), dst.ClanID, dst.XP,
                dst.Trophy, dst.Money, dst.Gold, dst.RegionID, dst.ShieldFinishTime, dst.ActiveUntilTime });
        ClientExtraInfo a = src.ExtraInfo[0], b = dst.ExtraInfo[0];
        Assert.Equal(new object[] { a.BombPos, a.SafePos, a.EnergyTime, a.SuccesfulAttacks, a.SuccesfulDefences, a.WeaponSlot1, a.WeaponSlot2,
                a.EquiptSlot1, a.EquiptSlot2, a.KevlarPercent, a.ATM, a.RewardDay, a.RewardFinishTime },
            new object[] { b.BombPos, b.SafePos, b.EnergyTime, b.SuccesfulAttacks, b.SuccesfulDefences, b.WeaponSlot1, b.WeaponSlot2,
                b.EquiptSlot1, b.EquiptSlot2, b.KevlarPercent, b.ATM, b.RewardDay, b.RewardFinishTime });
        Same(a.SinglePlayerMissions, b.SinglePlayerMissions);
        Same(a.Tasks, b.Tasks);
        Same(a.OneSignalUserID, b.OneSignalUserID);
        Same(src.Towers, dst.Towers);
        Same(src.Traps, dst.Traps);
        Same(src.Strikers, dst.Strikers);
        Same(src.Weapons, dst.Weapons);
        Same(src.Equipments, dst.Equipments);
        Same(src.Regions, dst.Regions);
        Same(src.DefenceLogs, dst.DefenceLogs);

        // the opponent blob: towers in the inventory (Repairing) are sent as no tower, the defend log index comes back
        GameClient opp = new GameClient();
        opp.AllocateAdditionalInfo();
        // The blob has a fixed 443 bytes for this client, and the reader returns the defend log
        // index 9 that the writer was given.
        byte[] blob = Serialize.SerializeInfoAsOpponent(src, 9);
        Assert.Equal(443, blob.Length);
        Assert.Equal(9, Serialize.DeSerializeInfoAsOpponent(blob, opp));
        Assert.Equal(new object[] { src.ClientID, new string(src.Name), src.Money, src.Trophy, src.RegionID, a.BombPos, a.SafePos },
            new object[] { opp.ClientID, new string(opp.Name), opp.Money, opp.Trophy, opp.RegionID, opp.ExtraInfo[0].BombPos, opp.ExtraInfo[0].SafePos });
        for (int i = 0; i < 20; i++)
        {
            // Odd towers carry flag value 1 in FilledClient and must arrive as None, while every
            // position is still sent.
            Assert.Equal(i % 2 == 1 ? ClientTowerID.None : src.Towers[i].ID, opp.Towers[i].ID);
            Assert.Equal(src.Towers[i].Position, opp.Towers[i].Position);
            Assert.Equal(ClientTrapID.None, opp.Traps[i].ID);
        }
    }

    [Fact]
    public void CRC16_WithManagerPolynomial_IsCrc16Arc_FromStartIndex()
    {
        // 40961 is 0xA001, the reflected form of the polynomial 0x8005 that CRC-16/ARC uses.
        CRC16.MakeTable(40961);
        // Twelve header bytes, then the nine ASCII digits at indexes 12..20; 0xBB3D is the
        // standard CRC-16/ARC check value for 123456789.
        byte[] packet = new byte[12 + 9];
        packet[0] = 0xFF; packet[11] = 0x55; // header bytes before the start index are not covered
        Encoding.ASCII.GetBytes("123456789").CopyTo(packet, 12);
        Assert.Equal(0xBB3D, CRC16.ComputeChecksum(packet, 12));
        // Flipping one bit in the last byte must change the sum, which shows the checksum reaches
        // the end of the array.
        packet[20] ^= 1;
        Assert.NotEqual(0xBB3D, CRC16.ComputeChecksum(packet, 12));
    }

    [Fact]
    public void EmbeddedBaseAscii_RoundTrips_AndShippedBasesFitTheTables()
    {
        GameClient src = FilledClient();
        MemoryStream ms = new MemoryStream();
        // Disposing the writer flushes it and closes the stream; MemoryStream.ToArray still works
        // on a closed stream, so the text is read after the using block.
        using (StreamWriter sw = new StreamWriter(ms))
            Serialize.SaveEmbedClientToASCII("321", src, sw);
        GameClient dst = new GameClient();
        Serialize.LoadEmbedClientFromASCII(dst, Encoding.UTF8.GetString(ms.ToArray()));
        // The ASCII form carries no account: ClientID comes back as −1, and the 321 given to the
        // writer comes back as Trophy.
        Assert.Equal(new object[] { -1, 321, src.RegionID, src.ExtraInfo[0].BombPos, src.ExtraInfo[0].SafePos },
            new object[] { dst.ClientID, dst.Trophy, dst.RegionID, dst.ExtraInfo[0].BombPos, dst.ExtraInfo[0].SafePos });
        for (int i = 0; i < CONSTANTS.ClientTowersCnt; i++)
        {
            ClientTower s = src.Towers[i], d = dst.Towers[i];
            // As in the opponent blob, odd towers come back as no tower, yet their level,
            // position, rotation and flags are kept.
            Assert.Equal(i % 2 == 1 ? ClientTowerID.None : s.ID, d.ID);
            Assert.Equal(new object[] { s.Level, s.Position, s.Rotation, s.ExtraFlags }, new object[] { d.Level, d.Position, d.Rotation, d.ExtraFlags });
        }

        // the shipped opponent bases load, and every tower and region they name exists in the Database
        string dir = Path.Combine(AppContext.BaseDirectory, "Data");
        string[] files = Directory.GetFiles(dir, "*.txt");
        Assert.NotEmpty(files);
        foreach (string file in files)
        {
            GameClient c = new GameClient();
            Serialize.LoadEmbedClientFromASCII(c, File.ReadAllText(file));
            // Region 0 is never valid in a shipped base; tower levels run from 1, so Healths[0] is
            // never a level's entry.
            Assert.InRange(c.RegionID, 1, Database.Regiondata.LevelNames.Length - 1);
            foreach (ClientTower t in c.Towers)
            {
                Assert.InRange((int)t.ID, 0, Database.Towers.Length - 1);
                if (t.ID != ClientTowerID.None)
                    Assert.InRange(t.Level, 1, Database.Towers[(int)t.ID].Healths.Length - 1);
            }
        }
    }

    [Fact]
    public void Database_LevelLeagueEnergyAndHurryRules()
    {
        // Level 1 covers XP from 0 up to one below LevelToXP(2), where level 2 starts; XP past the
        // table gives MaxLevel.
        Assert.Equal(1, Database.XPtoLevel(0));
        Assert.Equal(1, Database.XPtoLevel(Database.LevelToXP(2) - 1));
        Assert.Equal(2, Database.XPtoLevel(Database.LevelToXP(2)));
        Assert.Equal(10, Database.XPtoLevel(Database.LevelToXP(10)));
        Assert.Equal(Database.MaxLevel, Database.XPtoLevel(int.MaxValue));

        // Negative trophies give league 0, and Leagues[1].MinTrophy is the first trophy count of
        // league 1.
        Assert.Equal(0, Database.TrophyToLeague(-50));
        Assert.Equal(0, Database.TrophyToLeague(Database.Leagues[1].MinTrophy - 1));
        Assert.Equal(1, Database.TrophyToLeague(Database.Leagues[1].MinTrophy));
        Assert.Equal(Database.Leagues.Length - 1, Database.TrophyToLeague(int.MaxValue));

        // Capacity is at least 1, grows with XP and stops growing at MaxLevel.
        Assert.True(Database.EnergyCapacity(0) >= 1);
        Assert.True(Database.EnergyCapacity(Database.LevelToXP(30)) > Database.EnergyCapacity(0));
        Assert.Equal(Database.EnergyCapacity(Database.LevelToXP(Database.MaxLevel)), Database.EnergyCapacity(int.MaxValue));

        // Negative time costs nothing, one second costs one gold, and a longer time costs more.
        Assert.Equal(0, Database.TimeToGold(-10));
        Assert.Equal(1, Database.TimeToGold(1));
        Assert.True(Database.TimeToGold(86400) > Database.TimeToGold(3600));
    }

    [Fact]
    public void Database_PerLevelTablesCoverEveryLevelTheScreensIndex()
    {
        // regions counts the entries of LevelNames; gates accepts region numbers 1 to regions − 1.
        int regions = Database.Regiondata.LevelNames.Length;
        Action<int[]> gates = g => Assert.All(g, r => Assert.InRange(r, 1, regions - 1));
        // Index 0 of each table is skipped; every per-level array needs one entry per level, as
        // counted by MaxUpgradeRegionLevels.
        for (int id = 1; id < Database.Equipments.Length; id++)
        {
            Database.EquiptData e = Database.Equipments[id];
            int levels = e.MaxUpgradeRegionLevels.Length;
            Assert.All(new[] { e.UpgradeCost, e.UpgradeDuration, e.Prop1, e.Prop2, e.Prop3 }, a => Assert.Equal(levels, a.Length));
            gates(e.MaxUpgradeRegionLevels);
        }
        for (int id = 1; id < Database.Weapons.Length; id++)
        {
            Database.WeaponData w = Database.Weapons[id];
            Assert.All(new[] { w.UpgradeCost, w.UpgradeDuration, w.Prop1, w.Prop2, w.Prop3 }, a => Assert.Equal(w.MaxUpgradeRegionLevels.Length, a.Length));
            gates(w.MaxUpgradeRegionLevels);
        }
        for (int id = 1; id < Database.StrikerBots.Length; id++)
        {
            Database.StrikerBotData s = Database.StrikerBots[id];
            int levels = s.MaxUpgradeRegionLevels.Length;
            Assert.All(new[] { s.WeaponID, s.Healths, s.Attacks, s.Accuracies, s.Therapies }, a => Assert.Equal(levels, a.Length));
            // Upgrade durations and costs cover the steps between levels, one fewer than the
            // levels.
            Assert.All(new[] { s.UpDurR, s.UpDurW, s.UpDurK, s.UpCostR, s.UpCostW, s.UpCostK }, a => Assert.Equal(levels - 1, a.Length));
            gates(s.MaxUpgradeRegionLevels);
        }
        Assert.All(new[] { Database.ATM.Rate, Database.ATM.Capacity, Database.ATM.UpgradeCost, Database.ATM.UpgradeDuration },
            a => Assert.Equal(Database.ATM.MaxUpgradeRegionLevels.Length, a.Length));
        // Typed as Array so arrays of different element types share one check; each region table
        // has one entry per region, index 0 included.
        Assert.All(new Array[] { Database.Regiondata.DiscoveryCost, Database.Regiondata.DefaultBombX, Database.Regiondata.DefaultSafeZ,
            Database.Regiondata.Adv3, Database.Regiondata.Disadv3 }, a => Assert.Equal(regions, a.Length));
        Assert.Equal(Database.SinglePlayerMissions.MissionNames.Length, Database.SinglePlayerMissions.MissionLoots.Length);
    }
}
