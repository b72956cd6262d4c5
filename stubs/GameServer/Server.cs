// Stands in for the game's UDP server: accounts in memory, answered with the game's own packets, Serialize and rules.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ServerClientCommon;

namespace GameServer
{
    public class Server
    {
        private class Account
        {
            public GameClient Client;
            public int SessionNo = -1;
            public int OpponentID = -1; // the base the last search served
        }

        // the last request of a sender and its answer, sent again when the request is repeated
        private class Peer
        {
            public byte Sequence;
            public byte PacketID;
            public byte[] Answer;
        }

        public Action<string> Log;

        private readonly int Port;
        private readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
        private readonly Dictionary<string, Peer> Peers = new Dictionary<string, Peer>();
        private readonly Random Rnd = new Random();
        private UdpClient Udp;
        private Thread Loop;
        private int NextSessionNo = 1;
        private byte Sequence;

        public Server(int port = CONSTANTS.Port)
        {
            Port = port;
        }

        public void Start()
        {
            CRC16.MakeTable(40961); // the polynomial the game's Manager uses
            Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Port));
            Loop = new Thread(Run) { IsBackground = true };
            Loop.Start();
        }

        public void Stop()
        {
            if (Loop == null)
                return; // never started
            Udp.Close();
            Loop.Join();
        }

        private static int Now
        {
            get { return (int)(DateTime.Now - CONSTANTS.BeginingOfTime).TotalSeconds; }
        }

        private void Run()
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] packet;
                try
                {
                    packet = Udp.Receive(ref remote);
                }
                catch (SocketException) when (Udp.Client != null)
                {
                    continue; // a client went away
                }
                catch (Exception)
                {
                    return; // stopped
                }
                if (!GameSession.CheckPacket(packet) || packet.Length < CONSTANTS.PPServData + 4
                    || packet[CONSTANTS.PPAck] != (byte)CONSTANTS.AckCondition.Request)
                    continue;
                byte[] answer = Handle(packet, remote.ToString());
                try
                {
                    Udp.Send(answer, answer.Length, remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private byte[] Handle(byte[] packet, string sender)
        {
            byte sequence = packet[CONSTANTS.PPSequence];
            CONSTANTS.PcktID id = (CONSTANTS.PcktID)packet[CONSTANTS.PPPacketID];
            Peer peer;
            if (Peers.TryGetValue(sender, out peer) && peer.Sequence == sequence && peer.PacketID == (byte)id)
                return peer.Answer; // repeated: the answer was lost, the request is not applied twice

            int sessionNo = BitConverter.ToInt32(packet, CONSTANTS.PPSessionNo);
            int userID = BitConverter.ToInt32(packet, CONSTANTS.PPUserID);
            int userCode = BitConverter.ToInt32(packet, CONSTANTS.PPUserCode);
            byte[] data = GameSession.Segment(packet, CONSTANTS.PPServData);
            Account account;
            Accounts.TryGetValue(userID, out account);
            bool known = account != null && account.Client.ClientCode == userCode;

            GameSession.Result result = GameSession.Result.Ok;
            byte[] answer = new byte[0];
            if ((id == CONSTANTS.PcktID.UsrNew || id == CONSTANTS.PcktID.UsrLogin) && BitConverter.ToUInt16(data, 4) != CONSTANTS.Version)
                result = GameSession.Result.NewVersion;
            else if (id == CONSTANTS.PcktID.UsrNew)
            {
                account = NewAccount(Accounts.Count == 0 ? 1 : Accounts.Keys.Max() + 1, Rnd.Next(1, int.MaxValue));
                account.SessionNo = sessionNo = NextSessionNo++;
                answer = Ints(account.Client.ClientID, account.Client.ClientCode, Now);
            }
            else if (id == CONSTANTS.PcktID.UsrLogin)
            {
                if (account == null && userID >= 0)
                {
                    // an account from before this server started: kept in memory only, it starts again
                    account = NewAccount(userID, userCode);
                    known = true;
                }
                if (known)
                {
                    account.SessionNo = sessionNo = NextSessionNo++;
                    answer = Ints(Now);
                }
                else
                    result = GameSession.Result.NoActiveSession;
            }
            else if (!known || account.SessionNo != sessionNo)
                result = GameSession.Result.NoActiveSession;
            else if (!Answer(account, id, data, ref answer))
                result = GameSession.Result.OutOfSync;

            byte[] answerData = new byte[1 + answer.Length];
            answerData[0] = (byte)result;
            answer.CopyTo(answerData, 1);
            peer = new Peer { Sequence = sequence, PacketID = (byte)id };
            peer.Answer = GameSession.MakePacket(sessionNo, Sequence++, sequence, id, CONSTANTS.AckCondition.Respond, 0, 0, answerData);
            Peers[sender] = peer;
            if (Log != null)
                Log(string.Format("{0} from {1} (client {2}): {3}", id, sender, account != null ? account.Client.ClientID : userID, result));
            return peer.Answer;
        }

        private Account NewAccount(int clientID, int clientCode)
        {
            int now = Now;
            GameClient c = new GameClient();
            c.AllocateAdditionalInfo();
            c.ClientID = clientID;
            c.ClientCode = clientCode;
            c.Money = Database.StartMoney;
            c.Gold = Database.StartGold;
            c.RegionID = 1;
            c.ExtraInfo[0].BombPos.X = Database.Regiondata.DefaultBombX[1];
            c.ExtraInfo[0].BombPos.Y = Database.Regiondata.DefaultBombY[1];
            c.ExtraInfo[0].BombPos.Z = Database.Regiondata.DefaultBombZ[1];
            c.ExtraInfo[0].SafePos.X = Database.Regiondata.DefaultSafeX[1];
            c.ExtraInfo[0].SafePos.Y = Database.Regiondata.DefaultSafeY[1];
            c.ExtraInfo[0].SafePos.Z = Database.Regiondata.DefaultSafeZ[1];
            c.ExtraInfo[0].EnergyTime = 0; // full; the daily reward is ready at once too
            c.ExtraInfo[0].WeaponSlot1 = Database.StartWeaponSlot1;
            c.ExtraInfo[0].WeaponSlot2 = Database.StartWeaponSlot2;
            c.ExtraInfo[0].KevlarPercent = 100;
            c.ExtraInfo[0].ATM.Level = 1;
            c.ExtraInfo[0].ATM.Condition = ClientItemCondition.Ready;
            c.ExtraInfo[0].ATM.LastTime = now;
            c.Regions[0].Condition = ClientItemCondition.Ready;
            foreach (byte w in new byte[] { Database.StartWeaponSlot1, Database.StartWeaponSlot2 })
            {
                c.Weapons[w - 1].Level = 1;
                c.Weapons[w - 1].Condition = ClientItemCondition.Ready;
                c.Weapons[w - 1].Ammo = (uint)(10 * Database.Weapons[w].MinAmmoPerBuy);
            }
            for (int i = 0; i < c.DefenceLogs.Length; i++)
                c.DefenceLogs[i].AttackerClientID = c.AttackLogs[i].AttackerClientID = -1;
            Account account = new Account { Client = c };
            Accounts[c.ClientID] = account;
            return account;
        }

        // the answer's data of a request from a logged-in account; false if the game's rules refuse the request
        private bool Answer(Account account, CONSTANTS.PcktID id, byte[] data, ref byte[] answer)
        {
            GameClient c = account.Client;
            int[] results = new int[4];
            switch (id)
            {
                case CONSTANTS.PcktID.Ping:
                    answer = Ints(Now);
                    return true;
                case CONSTANTS.PcktID.UsrLogout:
                    account.SessionNo = -1;
                    return true;
                case CONSTANTS.PcktID.UsrExists:
                    {
                        Account found;
                        if (Accounts.TryGetValue(BitConverter.ToInt32(data, 4), out found) && found.Client.ClientCode == BitConverter.ToInt32(data, 8))
                            answer = new byte[] { 1 }.Concat(Ints(found.Client.ClientID, found.Client.ClientCode)).ToArray();
                        else
                            answer = new byte[] { 0 };
                        return true;
                    }
                case CONSTANTS.PcktID.UsrData:
                    {
                        List<GameClient> clients = new List<GameClient>();
                        for (int i = 0; i < data[4]; i++)
                        {
                            Account a;
                            clients.Add(Accounts.TryGetValue(BitConverter.ToInt32(data, 5 + 4 * i), out a) ? a.Client : new GameClient());
                        }
                        answer = GameSession.WriteClients(clients);
                        return true;
                    }
                case CONSTANTS.PcktID.PlyrTop:
                case CONSTANTS.PcktID.PlyrMyLeague:
                    {
                        int league = Database.TrophyToLeague(c.Trophy);
                        IEnumerable<GameClient> players = Accounts.Values.Select(a => a.Client);
                        if (id == CONSTANTS.PcktID.PlyrMyLeague)
                            players = players.Where(p => Database.TrophyToLeague(p.Trophy) == league);
                        answer = GameSession.WriteClients(players.OrderByDescending(p => p.Trophy).Skip(data[4]).Take(data[5]).ToList());
                        return true;
                    }
                case CONSTANTS.PcktID.LoadBascInf: answer = Serialize.SerializeBasicInfo(c); return true;
                case CONSTANTS.PcktID.LoadExtrInf: answer = Serialize.SerializeExtraInfo(c); return true;
                case CONSTANTS.PcktID.LoadTowers: answer = Serialize.SerializeTowers(c); return true;
                case CONSTANTS.PcktID.LoadTraps: answer = Serialize.SerializeTraps(c); return true;
                case CONSTANTS.PcktID.LoadStrikers: answer = Serialize.SerializeStrikers(c); return true;
                case CONSTANTS.PcktID.LoadWeapons: answer = Serialize.SerializeWeapons(c); return true;
                case CONSTANTS.PcktID.LoadEquips: answer = Serialize.SerializeEquipments(c); return true;
                case CONSTANTS.PcktID.LoadRegions: answer = Serialize.SerializeRegions(c); return true;
                case CONSTANTS.PcktID.LoadDefLogs: answer = Serialize.SerializeDefendLogs(c); return true;
                case CONSTANTS.PcktID.LoadAtkLogs: answer = Serialize.SerializeAttackLogs(c); return true;
                case CONSTANTS.PcktID.AtckSrch4Op:
                case CONSTANTS.PcktID.AtckSpfcOpp:
                    {
                        if (!GameSession.Apply(c, id, data, results))
                            return false;
                        Account opponent = id == CONSTANTS.PcktID.AtckSpfcOpp ? Find(BitConverter.ToInt32(data, 4)) : Search(account, data[4]);
                        account.OpponentID = opponent != null ? opponent.Client.ClientID : -1;
                        if (opponent == null)
                            answer = new byte[] { 0 };
                        else
                            answer = new byte[] { 1 }.Concat(Serialize.SerializeInfoAsOpponent(opponent.Client,
                                id == CONSTANTS.PcktID.AtckSpfcOpp ? data[8] : (byte)0)).ToArray();
                        return true;
                    }
                case CONSTANTS.PcktID.ShpAddGold:
                    return false; // no market here to verify the purchase token with: never paid
                case CONSTANTS.PcktID.ShpInvitCod:
                    if (Find(BitConverter.ToInt32(data, 4)) == null)
                        return false; // no account has that ID
                    break;
                case CONSTANTS.PcktID.AtckMPFin:
                    {
                        GameSession.Apply(c, id, data, results);
                        Account defender = Find(account.OpponentID);
                        if (defender != null && defender != account)
                            GameSession.Defended(defender.Client, c, data, results);
                        account.OpponentID = -1;
                        return true;
                    }
            }
            return GameSession.Apply(c, id, data, results);
        }

        private Account Find(int clientID)
        {
            Account account;
            Accounts.TryGetValue(clientID, out account);
            return account;
        }

        // mode: Manager.ATTACK_MODE (0 another player not under a shield, 1 the player's own base, 2 tutorial: none)
        private Account Search(Account searcher, byte mode)
        {
            if (mode == (byte)Manager.ATTACK_MODE.Self)
                return searcher;
            if (mode == (byte)Manager.ATTACK_MODE.Tutorial)
                return null;
            int now = Now;
            Account[] candidates = Accounts.Values.Where(a => a != searcher && a.Client.ShieldFinishTime <= now).ToArray();
            return candidates.Length > 0 ? candidates[Rnd.Next(candidates.Length)] : null;
        }

        private static byte[] Ints(params int[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }
    }
}
