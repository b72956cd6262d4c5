/*
 * A socket thread hands datagrams to BufferRcvCommand, which queues them under a lock; Process
 * drains them on the main thread, matches each answer to Pending by sequence and packet ID, and
 * Answer routes the payload into the game. Most SendRequest methods run their payload through
 * Apply against Client and queue it only when Apply agrees. Send rebuilds the packet on every try,
 * so it carries the current session number and client ID. The static rules take a player and a
 * time instead of session state, and Defended mirrors a multiplayer finish onto the defending
 * player. Open must run before Process or any request, since both read Client.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

namespace ServerClientCommon
{
    // The client's session with the game server: packets as CONSTANTS lays them out, one request in flight at a time,
    // resent until answered. Each SendRequest_* applies its effect to the client at once (Apply, the same rules the server
    // applies on receipt) and queues the request; Process() (main thread, every SendIntrvl) dispatches the answers.
    public class GameSession
    {
        // first byte of every answer's data
        internal enum Result : byte
        {
            /// <summary>
            /// Only Ok lets Answer run; any other byte, listed or not, goes to ShowProblem and ends
            /// the session.
            /// </summary>
            Ok = 0,
            NewVersion = 1,
            AccountLocked = 2,
            NoActiveSession = 3,
            OutOfSync = 4,
            ServerDown = 5,
            ServerIsUpgrading = 6
        }

        /// <summary>
        /// One queued request; Sequence is fixed when queued, while Send resets Ticks and counts
        /// Tries for the resend timer.
        /// </summary>
        private class Request
        {
            public CONSTANTS.PcktID ID;
            public byte Sequence;
            public byte[] Data;
            public string Tag;      // UsrData: where the answer goes
            public int First;       // first row of a list answer, UsrChngNam: mode
            public int Ticks;
            public int Tries;
        }

        // rewards the Database has no table for
        private const int InviteRewardGold = 20;
        /// <summary>
        /// Gold paid per bonus item, counted by the last byte of a multiplayer finish.
        /// </summary>
        private const int BonusGoldAmount = 5;
        /// <summary>
        /// Seconds after a daily reward before the next can be claimed.
        /// </summary>
        private const int RewardInterval = 24 * 3600;
        /// <summary>
        /// Ten rows make 1 + 10 * 48 = 481 bytes of answer data.
        /// </summary>
        private const int ListChunk = 10;   // rows in one list answer (48 bytes each)

        private readonly UdpClient Udp;
        /// <summary>
        /// Queue limit; datagrams beyond it are dropped, and the resend timer recovers an answer
        /// lost that way.
        /// </summary>
        private readonly int Capacity;
        /// <summary>
        /// Shared with the socket thread, so every access takes a lock on it.
        /// </summary>
        private readonly Queue<byte[]> Received = new Queue<byte[]>();
        /// <summary>
        /// Not locked: only Received is shared with the socket thread, so requests must be queued
        /// from the thread that runs Process.
        /// </summary>
        private readonly Queue<Request> Requests = new Queue<Request>();
        /// <summary>
        /// The one request awaiting an answer; null when none is in flight.
        /// </summary>
        private Request Pending;
        private GameClient Client;
        private int SessionNo;
        /// <summary>
        /// Next sequence number; as a byte it wraps from 255 to 0, so matching relies on only one
        /// request being in flight.
        /// </summary>
        private byte Sequence;
        private bool SlowShown;

        /// <summary>
        /// Cleared by ShowProblem, an exhausted retry count or a logout answer; while false
        /// SendNext starts nothing.
        /// </summary>
        public bool Active { get; private set; }

        public GameSession(UdpClient udp, int capacity)
        {
            Udp = udp;
            Capacity = capacity;
        }

        public void Open(GameClient client, int sessionNo)
        {
            // Send and Process read Client, so it must be set before either runs.
            Client = client;
            SessionNo = sessionNo;
            Active = true;
        }

        // socket thread: only queue
        public void BufferRcvCommand(byte[] datagram)
        {
            lock (Received)
            {
                // When the queue is full the datagram is dropped silently.
                if (Received.Count < Capacity)
                    Received.Enqueue(datagram);
            }
        }

        public void Process()
        {
            // Dequeues one datagram at a time under the lock and handles it outside, so the socket
            // thread never waits on Answer's work.
            while (true)
            {
                byte[] packet;
                lock (Received)
                {
                    if (Received.Count == 0)
                        break;
                    packet = Received.Dequeue();
                }
                Receive(packet);
                // An answer that ended the session stops processing; datagrams still queued stay
                // there.
                if (!Active)
                    return;
            }

            // Ticks counts Process calls since the last send, so the timeout is SendTimeOut /
            // SendIntrvl calls, rounded down by integer division.
            if (Pending != null && ++Pending.Ticks >= CONSTANTS.SendTimeOut / CONSTANTS.SendIntrvl)
            {
                // Tries counts sends so far: after RetryCount sends without an answer the session
                // ends, and the message says whether the device has a network at all.
                if (Pending.Tries >= CONSTANTS.RetryCount)
                {
                    Active = false;
                    bool online = NetworkInterface.GetIsNetworkAvailable();
                    AndroidPlugin.CallShowRestartMessage(Manager.Me.DicError, online ? Manager.Me.DicNoServerConnection : Manager.Me.DicNoInternetConnection);
                    return;
                }
                // The slow-connection indicator appears at the resend after ShowSlowRetry sends;
                // Receive hides it at the next matching answer.
                if (Pending.Tries == CONSTANTS.ShowSlowRetry)
                    ShowSlowConnection(true);
                // Resends the same sequence number, so a late answer to an earlier try is still
                // accepted.
                Send(Pending);
            }
            // Starts the next queued request if an answer above freed Pending.
            SendNext();
            RgnUpdateCondition(Client, Manager.CurrentTimeRough); // a region's discovery ends when its time has passed
        }

        #region Packets

        /// <summary>
        /// Requests leave room for the user ID and code before the data and answers do not, so data
        /// starts at PPServData or PPClntData.
        /// </summary>
        internal static byte[] MakePacket(int sessionNo, byte sequence, byte replySeq, CONSTANTS.PcktID id, CONSTANTS.AckCondition ack,
            int userID, int userCode, byte[] data)
        {
            int dataPos = ack == CONSTANTS.AckCondition.Request ? CONSTANTS.PPServData : CONSTANTS.PPClntData;
            byte[] packet = new byte[dataPos + data.Length];
            BitConverter.GetBytes(CONSTANTS.GameHeader).CopyTo(packet, CONSTANTS.PPHeader);
            BitConverter.GetBytes(sessionNo).CopyTo(packet, CONSTANTS.PPSessionNo);
            packet[CONSTANTS.PPSequence] = sequence;
            packet[CONSTANTS.PPReplySeq] = replySeq;
            packet[CONSTANTS.PPPacketID] = (byte)id;
            packet[CONSTANTS.PPAck] = (byte)ack;
            if (ack == CONSTANTS.AckCondition.Request)
            {
                BitConverter.GetBytes(userID).CopyTo(packet, CONSTANTS.PPUserID);
                BitConverter.GetBytes(userCode).CopyTo(packet, CONSTANTS.PPUserCode);
            }
            data.CopyTo(packet, dataPos);
            // Written after every other field, so all of them are in place when the checksum is
            // computed with the same arguments CheckPacket uses.
            BitConverter.GetBytes(CRC16.ComputeChecksum(packet, CONSTANTS.PPPacketID)).CopyTo(packet, CONSTANTS.PPCRC);
            return packet;
        }

        // the header is ours and the checksum matches
        internal static bool CheckPacket(byte[] packet)
        {
            // The length test comes first so the header and checksum reads stay inside the array,
            // and it guarantees the result byte at PPClntData that Receive reads.
            return packet.Length > CONSTANTS.PPClntData
                && BitConverter.ToUInt32(packet, CONSTANTS.PPHeader) == CONSTANTS.GameHeader
                && BitConverter.ToUInt16(packet, CONSTANTS.PPCRC) == CRC16.ComputeChecksum(packet, CONSTANTS.PPPacketID);
        }

        internal static byte[] Segment(byte[] packet, int start)
        {
            // A start equal to the length gives an empty array.
            byte[] data = new byte[packet.Length - start];
            Array.Copy(packet, start, data, 0, data.Length);
            return data;
        }

        private void Queue(CONSTANTS.PcktID id, byte[] data, string tag = null, int first = 0)
        {
            // The sequence number is taken at queue time, so requests go out in queueing order;
            // SendNext then starts this one at once if nothing is in flight.
            Requests.Enqueue(new Request { ID = id, Sequence = Sequence++, Data = data, Tag = tag, First = first });
            SendNext();
        }

        private void SendNext()
        {
            // Nothing starts while a request is pending or after the session ended; queued
            // requests wait.
            if (Pending == null && Requests.Count > 0 && Active)
            {
                Pending = Requests.Dequeue();
                Send(Pending);
            }
        }

        private void Send(Request request)
        {
            // Resetting Ticks restarts the timeout for this try; Tries rises even when the socket
            // call fails.
            request.Ticks = 0;
            request.Tries++;
            // Built afresh on each try, so a request carries the session number, client ID and
            // code current when it is sent, such as those set by the UsrNew answer.
            byte[] packet = MakePacket(SessionNo, request.Sequence, 0, request.ID, CONSTANTS.AckCondition.Request,
                Client.ClientID, Client.ClientCode, request.Data);
            try
            {
                Udp.Send(packet, packet.Length);
            }
            catch (SocketException)
            {
                // no route or refused: counted as a try, resent later
            }
        }

        private void Receive(byte[] packet)
        {
            // Only valid answers are considered; anything else, including request packets, is
            // ignored.
            if (!CheckPacket(packet) || packet[CONSTANTS.PPAck] != (byte)CONSTANTS.AckCondition.Respond)
                return;
            if (Pending == null || packet[CONSTANTS.PPReplySeq] != Pending.Sequence || packet[CONSTANTS.PPPacketID] != (byte)Pending.ID)
                return; // an answer to a resent request that was answered already
            Request request = Pending;
            // Cleared before the result is checked, so a refused request is not resent.
            Pending = null;
            if (SlowShown)
                ShowSlowConnection(false);

            // The first data byte is the Result; Answer gets only the bytes after it.
            Result result = (Result)packet[CONSTANTS.PPClntData];
            if (result != Result.Ok)
            {
                ShowProblem(result);
                return;
            }
            // Only the login answers carry the session number later requests must use.
            if (request.ID == CONSTANTS.PcktID.UsrNew || request.ID == CONSTANTS.PcktID.UsrLogin)
                SessionNo = BitConverter.ToInt32(packet, CONSTANTS.PPSessionNo);
            Answer(request, Segment(packet, CONSTANTS.PPClntData + 1));
        }

        /// <summary>
        /// Every non-Ok result ends the session; values not listed get the unknown-problem restart
        /// message.
        /// </summary>
        private void ShowProblem(Result result)
        {
            Manager m = Manager.Me;
            Active = false;
            switch (result)
            {
                case Result.NewVersion:
                    AndroidPlugin.CallShowUpgradeMessage(m.DicInfo, m.DicNewVersionAvailable);
                    break;
                case Result.AccountLocked:
                    AndroidPlugin.CallShowCheatMessage(m.DicError, m.DicAccountLocked);
                    break;
                case Result.NoActiveSession:
                    AndroidPlugin.CallShowRestartMessage(m.DicError, m.DicNoActiveSession);
                    break;
                case Result.OutOfSync:
                    AndroidPlugin.CallShowForceRestartMessage(m.DicError, m.DicOutOfSync);
                    break;
                case Result.ServerDown:
                    AndroidPlugin.CallShowExitMessage(m.DicWarning, m.DicServerIsDown);
                    break;
                case Result.ServerIsUpgrading:
                    AndroidPlugin.CallShowExitMessage(m.DicWarning, m.DicServerIsUpgrading);
                    break;
                default:
                    AndroidPlugin.CallShowRestartMessage(m.DicError, m.DicUnknownProblem);
                    break;
            }
        }

        private void ShowSlowConnection(bool show)
        {
            // Remembered so Receive hides the indicator only when it is showing.
            SlowShown = show;
            if (show)
                GUIControl.Me.ConnectionStat.Show(0, string.Empty);
            else
                GUIControl.Me.ConnectionStat.Hide();
        }

        #endregion Packets

        #region Answers

        private void Answer(Request request, byte[] data)
        {
            // idx walks the answer data; each case reads fields in the order the server wrote
            // them.
            int idx = 0;
            switch (request.ID)
            {
                case CONSTANTS.PcktID.UsrNew:
                    // The ID and code are set before RequestLoadPackets, so the load requests go
                    // out under the new account.
                    Client.ClientID = Serialize.DeSrlzInt(data, ref idx);
                    Client.ClientCode = Serialize.DeSrlzInt(data, ref idx);
                    Soomla.KeyValueStorage.SetValue("ClntID", Client.ClientID.ToString());
                    Soomla.KeyValueStorage.SetValue("ClntCD", Client.ClientCode.ToString());
                    SetServerTime(Serialize.DeSrlzInt(data, ref idx));
                    // Loading starts only once the account is known.
                    RequestLoadPackets();
                    break;
                case CONSTANTS.PcktID.UsrLogin:
                    SetServerTime(Serialize.DeSrlzInt(data, ref idx));
                    RequestLoadPackets();
                    break;
                case CONSTANTS.PcktID.Ping:
                    SetServerTime(Serialize.DeSrlzInt(data, ref idx));
                    break;
                case CONSTANTS.PcktID.UsrLogout:
                    Active = false;
                    Application.Quit();
                    break;
                case CONSTANTS.PcktID.UsrChngNam:
                    GUIControl.Me.UpdateGUIXP(false);
                    // First carries the mode given to SendRequest_UsrChngNam; mode 0 advances the
                    // tutorial.
                    if (request.First == 0)
                        Manager.Me.Tutotial.GotoNextStep(); // the tutorial's name step waits for this
                    break;
                case CONSTANTS.PcktID.UsrExists:
                    // 1 means the account exists; its ID and code follow.
                    if (Serialize.DeSrlzByte(data, ref idx) == 1)
                    {
                        int id = Serialize.DeSrlzInt(data, ref idx);
                        int code = Serialize.DeSrlzInt(data, ref idx);
                        // The current ID is kept as an invitation code under OldClntID before
                        // ClntID and ClntCD are overwritten with the found account's values.
                        Soomla.KeyValueStorage.SetValue("OldClntID", Serialize.ClientIDToInvitationCode(Client.ClientID).ToUpper());
                        Soomla.KeyValueStorage.SetValue("ClntID", id.ToString());
                        Soomla.KeyValueStorage.SetValue("ClntCD", code.ToString());
                        AndroidPlugin.CallShowRestartMessage(Manager.Me.DicInfo, Serialize.ClientIDToInvitationCode(id).ToUpper());
                    }
                    else
                        GUIControl.Me.ShowToast(Manager.Me.DicUnknownProblem, 1f);
                    break;
                case CONSTANTS.PcktID.UsrData:
                    {
                        GameClient[] clients = ReadClients(data);
                        // An empty answer changes nothing.
                        if (clients.Length == 0)
                            break;
                        // The tag split off in SendRequest_UsrData picks the target; rows
                        // First..First+n-1 are updated, so First 10 with 3 clients fills rows
                        // 10..12.
                        if (request.Tag == "PopupDefendLog")
                            GUIControl.Me.DefendLogPopup.UpdateAttackerInfo(clients);
                        else
                            GUIControl.Me.DefendLogs.UpdateAttackers(clients, request.First, request.First + clients.Length - 1);
                    }
                    break;
                case CONSTANTS.PcktID.PlyrTop:
                case CONSTANTS.PcktID.PlyrMyLeague:
                    {
                        GameClient[] clients = ReadClients(data);
                        if (clients.Length == 0)
                            break;
                        WidgetRanking ranking = GUIControl.Me.Ranking;
                        if (request.ID == CONSTANTS.PcktID.PlyrTop)
                            ranking.UpdateTopPlayers(clients, request.First, request.First + clients.Length - 1);
                        else
                            ranking.UpdateLeaguePlayers(clients, request.First, request.First + clients.Length - 1);
                    }
                    break;
                case CONSTANTS.PcktID.AtckSrch4Op:
                case CONSTANTS.PcktID.AtckSpfcOpp:
                    // The opponent's extra storage is prepared before either path fills it.
                    Manager.Opponent.AllocateAdditionalInfo();
                    // 1 means the server found an opponent and its data follows; otherwise an
                    // embedded base is used.
                    if (Serialize.DeSrlzByte(data, ref idx) == 1)
                        Serialize.DeSerializeInfoAsOpponent(Segment(data, idx), Manager.Opponent);
                    else
                        EmbedOpponent();
                    GUIControl.Me.GoToSection(GUIControl.SECTION.OppBase, string.Empty);
                    break;
                case CONSTANTS.PcktID.LoadBascInf:
                case CONSTANTS.PcktID.LoadExtrInf:
                case CONSTANTS.PcktID.LoadTowers:
                case CONSTANTS.PcktID.LoadTraps:
                case CONSTANTS.PcktID.LoadStrikers:
                case CONSTANTS.PcktID.LoadWeapons:
                case CONSTANTS.PcktID.LoadEquips:
                case CONSTANTS.PcktID.LoadRegions:
                case CONSTANTS.PcktID.LoadDefLogs:
                case CONSTANTS.PcktID.LoadAtkLogs:
                    // Each load answer fills one part of Client and counts toward LoadPacketCnt;
                    // the equality test fires once, when the last expected answer arrives.
                    LoadPacket(request.ID, data, Client);
                    Manager.Me.LoadPacketNo++;
                    if (Manager.Me.LoadPacketNo == Manager.Me.LoadPacketCnt)
                    {
                        Manager.Me.AllDataGatheredFromServer = true;
                        Manager.Me.LoadMainBase();
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the target player as a parameter instead of Client; IDs other than the load
        /// packets are ignored.
        /// </summary>
        internal static void LoadPacket(CONSTANTS.PcktID id, byte[] data, GameClient client)
        {
            switch (id)
            {
                case CONSTANTS.PcktID.LoadBascInf: Serialize.DeSerializeBasicInfo(data, client); break;
                case CONSTANTS.PcktID.LoadExtrInf: Serialize.DeSerializeExtraInfo(data, client); break;
                case CONSTANTS.PcktID.LoadTowers: Serialize.DeSerializeTowers(data, client); break;
                case CONSTANTS.PcktID.LoadTraps: Serialize.DeSerializeTraps(data, client); break;
                case CONSTANTS.PcktID.LoadStrikers: Serialize.DeSerializeStrikers(data, client); break;
                case CONSTANTS.PcktID.LoadWeapons: Serialize.DeSerializeWeapons(data, client); break;
                case CONSTANTS.PcktID.LoadEquips: Serialize.DeSerializeEquipments(data, client); break;
                case CONSTANTS.PcktID.LoadRegions: Serialize.DeSerializeRegions(data, client); break;
                case CONSTANTS.PcktID.LoadDefLogs: Serialize.DeSerializeDefendLogs(data, client); break;
                case CONSTANTS.PcktID.LoadAtkLogs: Serialize.DeSerializeAttackLogs(data, client); break;
            }
        }

        private void RequestLoadPackets()
        {
            Manager.Me.LoadPacketNo = 0;
            // Queues every ID from LoadBascInf to LoadAtkLogs by value, so these IDs must stay
            // contiguous in PcktID and match the load cases in Answer.
            for (CONSTANTS.PcktID id = CONSTANTS.PcktID.LoadBascInf; id <= CONSTANTS.PcktID.LoadAtkLogs; id++)
                Queue(id, TimeData(0));
        }

        private static void SetServerTime(int serverTime)
        {
            // Stores server time minus local seconds since BeginingOfTime: server 1000 against
            // local 990 gives 10.
            Manager.ServerClientTimeDifference = serverTime - (int)(DateTime.Now - CONSTANTS.BeginingOfTime).TotalSeconds;
        }

        // no real opponent: an embedded base that suits the player's trophies
        private static void EmbedOpponent()
        {
            GameClient[] bases = Manager.EmbedClients;
            // Starts at a random base and scans cyclically for the first one EstimateEmbedClient
            // accepts: with 5 bases and start 3 it tries 3, 4, 0, 1, 2; if none fits, the starting
            // base is used. EmbedClients must hold at least one base.
            int start = UnityEngine.Random.Range(0, bases.Length);
            GameClient embed = bases[start];
            for (int i = 0; i < bases.Length; i++)
            {
                if (Manager.Me.EstimateEmbedClient(bases[(start + i) % bases.Length]))
                {
                    embed = bases[(start + i) % bases.Length];
                    break;
                }
            }
            // Serialising and reading back fills Opponent through the same path as a server
            // answer; ClientID is then set to -1 in place of the embedded base's ID.
            Serialize.DeSerializeInfoAsOpponent(Serialize.SerializeInfoAsOpponent(embed, 0), Manager.Opponent);
            Manager.Opponent.ClientID = -1;
        }

        // rows of name, XP and trophy
        internal static byte[] WriteClients(List<GameClient> clients)
        {
            int idx = 0;
            // One count byte plus 48 bytes a row, so each row's name and two ints must fill
            // exactly 48 bytes; the count is cast to a byte, so at most 255 rows fit.
            byte[] data = new byte[1 + clients.Count * 48];
            Serialize.SrlzByte(data, (byte)clients.Count, ref idx);
            foreach (GameClient client in clients)
            {
                for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
                    Serialize.SrlzChar(data, client.Name[i], ref idx);
                Serialize.SrlzInt(data, client.XP, ref idx);
                Serialize.SrlzInt(data, client.Trophy, ref idx);
            }
            return data;
        }

        private static GameClient[] ReadClients(byte[] data)
        {
            int idx = 0;
            // The count byte sizes the array; a count of 0 gives an empty array, which the answer
            // handlers skip.
            GameClient[] clients = new GameClient[Serialize.DeSrlzByte(data, ref idx)];
            for (int n = 0; n < clients.Length; n++)
            {
                clients[n] = new GameClient();
                for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
                    clients[n].Name[i] = Serialize.DeSrlzChar(data, ref idx);
                clients[n].XP = Serialize.DeSrlzInt(data, ref idx);
                clients[n].Trophy = Serialize.DeSrlzInt(data, ref idx);
            }
            return clients;
        }

        #endregion Answers

        #region Requests

        // every request's data starts with the client's time, the "now" both sides apply the rules at
        private static byte[] TimeData(int length)
        {
            // Bytes after the time stay zero until the caller writes them.
            byte[] data = new byte[4 + length];
            BitConverter.GetBytes(Manager.CurrentTimeRough).CopyTo(data, 0);
            return data;
        }

        private static byte[] ByteData(params byte[] values)
        {
            byte[] data = TimeData(values.Length);
            // Values follow the 4-byte time, at offset 4.
            values.CopyTo(data, 4);
            return data;
        }

        // applies the request to the client now and queues it, unless the rules refuse it
        private int[] ApplyAndQueue(CONSTANTS.PcktID id, byte[] data)
        {
            // Four slots cover every rule's outputs; if Apply refuses, nothing is sent and the
            // caller reads zeros.
            int[] results = new int[4];
            if (Apply(Client, id, data, results))
                Queue(id, data);
            return results;
        }

        public void SendRequest_UsrNew()
        {
            Queue(CONSTANTS.PcktID.UsrNew, VersionData());
        }

        public void SendRequest_UsrLogin()
        {
            Queue(CONSTANTS.PcktID.UsrLogin, VersionData());
        }

        private static byte[] VersionData()
        {
            // Two bytes follow the time, so CONSTANTS.Version must serialise to two bytes.
            byte[] data = TimeData(2);
            BitConverter.GetBytes(CONSTANTS.Version).CopyTo(data, 4);
            return data;
        }

        public void SendRequest_Ping()
        {
            Queue(CONSTANTS.PcktID.Ping, TimeData(0));
        }

        public void SendRequest_Logout()
        {
            Queue(CONSTANTS.PcktID.UsrLogout, TimeData(0));
        }

        public void SendRequest_UsrChngNam(string name, byte mode)
        {
            // Layout: time, mode byte, then ClientNameCnt characters, shorter names padded with
            // '\0' and longer ones cut.
            byte[] data = TimeData(1 + 2 * CONSTANTS.ClientNameCnt);
            int idx = 4;
            Serialize.SrlzByte(data, mode, ref idx);
            for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
                Serialize.SrlzChar(data, i < name.Length ? name[i] : '\0', ref idx);
            // Queued whatever Apply returns; the UsrChngNam rule always accepts. The mode travels
            // as First for the answer.
            Apply(Client, CONSTANTS.PcktID.UsrChngNam, data, new int[4]);
            Queue(CONSTANTS.PcktID.UsrChngNam, data, null, mode);
        }

        public void SendRequest_UsrExists(string id, string code)
        {
            int clientID;
            // Text that is not a number is read as an invitation code: it gets a '#' prefix and is
            // lowercased.
            if (!int.TryParse(id.Trim(), out clientID))
                clientID = Serialize.InvitationCodeToClientID("#" + id.Trim().ToLower());
            int clientCode;
            // An unreadable code becomes 0, as TryParse sets its out value to 0 on failure.
            int.TryParse(code.Trim(), out clientCode);
            byte[] data = TimeData(8);
            BitConverter.GetBytes(clientID).CopyTo(data, 4);
            BitConverter.GetBytes(clientCode).CopyTo(data, 8);
            Queue(CONSTANTS.PcktID.UsrExists, data);
        }

        public void SendRequest_UsrData(string tag, int[] clientIDs)
        {
            // Nothing is sent for an empty list.
            if (clientIDs.Length == 0)
                return;
            byte[] data = TimeData(1 + 4 * clientIDs.Length);
            int idx = 4;
            Serialize.SrlzByte(data, (byte)clientIDs.Length, ref idx);
            foreach (int id in clientIDs)
                Serialize.SrlzInt(data, id, ref idx);
            // "PopupDefendLog" gives that tag and First 0; "Logs#20" gives Tag "Logs" and First
            // 20. The part after '#' must be an integer, as int.Parse throws otherwise.
            string[] parts = tag.Split('#');
            Queue(CONSTANTS.PcktID.UsrData, data, parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 0);
        }

        public void SendRequest_PlyrTop(int count)
        {
            QueueList(CONSTANTS.PcktID.PlyrTop, count);
        }

        public void SendRequest_PlyrMyLeague(int count)
        {
            QueueList(CONSTANTS.PcktID.PlyrMyLeague, count);
        }

        // asks for the rows in chunks that fit a packet
        private void QueueList(CONSTANTS.PcktID id, int count)
        {
            // A count of 25 queues rows (0, 10), (10, 10) and (20, 5) as three requests, each
            // remembering its first row; the byte casts limit offsets and counts to 255.
            for (int first = 0; first < count; first += ListChunk)
                Queue(id, ByteData((byte)first, (byte)Math.Min(ListChunk, count - first)), null, first);
        }

        public void SendRequest_AtckSrch4Opp(byte mode)
        {
            // The mode byte decides in Apply whether the search costs energy and money.
            ApplyAndQueue(CONSTANTS.PcktID.AtckSrch4Op, ByteData(mode));
        }

        public void SendRequest_AtckSpcfOpp(int clientID, byte defendLogIndex)
        {
            byte[] data = TimeData(5);
            BitConverter.GetBytes(clientID).CopyTo(data, 4);
            // The defence log index follows the 4-byte client ID; Apply clears that log's Revenged
            // byte.
            data[8] = defendLogIndex;
            ApplyAndQueue(CONSTANTS.PcktID.AtckSpfcOpp, data);
        }

        public void SendRequest_AtckMPStart(byte bot1, byte bot2, byte bot3)
        {
            // Apply only ends any running shield; the bot IDs travel to the server.
            ApplyAndQueue(CONSTANTS.PcktID.AtckMPStart, ByteData(bot1, bot2, bot3));
        }

        public void SendRequest_AtckMPFin(uint primAmmo, uint secAmmo, short primEqCount, short secEqCount, byte kevlarPercent,
            byte bot1ID, byte bot2ID, byte bot3ID, byte bot1Lvl, byte bot2Lvl, byte bot3Lvl, short bot1HP, short bot2HP, short bot3HP,
            byte bombDiffused, byte safeBroken, byte headShots, byte killed, byte totalEnemies, byte bonusGathered,
            out int percent, out int lootMoney, out int totalMoney, out int trophyChange)
        {
            // 39 bytes after the time: 16 from WriteFin, 3 bot levels, 6 of bot health, 6 from
            // WriteFinEnd and 8 for the opponent's money and trophies.
            byte[] data = TimeData(39);
            int idx = 4;
            WriteFin(data, ref idx, primAmmo, secAmmo, primEqCount, secEqCount, kevlarPercent, bot1ID, bot2ID, bot3ID);
            Serialize.SrlzByte(data, bot1Lvl, ref idx);
            Serialize.SrlzByte(data, bot2Lvl, ref idx);
            Serialize.SrlzByte(data, bot3Lvl, ref idx);
            Serialize.SrlzShort(data, bot1HP, ref idx);
            Serialize.SrlzShort(data, bot2HP, ref idx);
            Serialize.SrlzShort(data, bot3HP, ref idx);
            WriteFinEnd(data, ref idx, bombDiffused, safeBroken, headShots, killed, totalEnemies, bonusGathered);
            // The opponent's money and trophies go with the request, so loot and trophy change are
            // computed from the values this client holds.
            Serialize.SrlzInt(data, Manager.Opponent.Money, ref idx);
            Serialize.SrlzInt(data, Manager.Opponent.Trophy, ref idx);
            // FinishAttack fills percent, loot, loot plus league prize, and trophy change, in that
            // order.
            int[] results = ApplyAndQueue(CONSTANTS.PcktID.AtckMPFin, data);
            percent = results[0];
            lootMoney = results[1];
            totalMoney = results[2];
            trophyChange = results[3];
        }

        public void SendRequest_AtckSPFin(uint primAmmo, uint secAmmo, short primEqCount, short secEqCount, byte kevlarPercent,
            byte bot1ID, byte bot2ID, byte bot3ID, short bot1HP, short bot2HP, short bot3HP,
            byte bombDiffused, byte safeBroken, byte headShots, byte killed, byte totalEnemies, byte missionNo,
            out int lootMoney, out int totalMoney)
        {
            // 28 bytes after the time: 16 from WriteFin, 6 of bot health and 6 from WriteFinEnd,
            // whose last byte is the mission number.
            byte[] data = TimeData(28);
            int idx = 4;
            WriteFin(data, ref idx, primAmmo, secAmmo, primEqCount, secEqCount, kevlarPercent, bot1ID, bot2ID, bot3ID);
            Serialize.SrlzShort(data, bot1HP, ref idx);
            Serialize.SrlzShort(data, bot2HP, ref idx);
            Serialize.SrlzShort(data, bot3HP, ref idx);
            WriteFinEnd(data, ref idx, bombDiffused, safeBroken, headShots, killed, totalEnemies, missionNo);
            // Percent and trophy change are not passed back for single player.
            int[] results = ApplyAndQueue(CONSTANTS.PcktID.AtckSPFin, data);
            lootMoney = results[1];
            totalMoney = results[2];
        }

        /// <summary>
        /// Shared by both finish requests; FinishAttack and Defended read at fixed offsets after
        /// it, so its order and sizes cannot change without them.
        /// </summary>
        private static void WriteFin(byte[] data, ref int idx, uint primAmmo, uint secAmmo, short primEqCount, short secEqCount,
            byte kevlarPercent, byte bot1ID, byte bot2ID, byte bot3ID)
        {
            Serialize.SrlzUint(data, primAmmo, ref idx);
            Serialize.SrlzUint(data, secAmmo, ref idx);
            Serialize.SrlzShort(data, primEqCount, ref idx);
            Serialize.SrlzShort(data, secEqCount, ref idx);
            Serialize.SrlzByte(data, kevlarPercent, ref idx);
            Serialize.SrlzByte(data, bot1ID, ref idx);
            Serialize.SrlzByte(data, bot2ID, ref idx);
            Serialize.SrlzByte(data, bot3ID, ref idx);
        }

        /// <summary>
        /// last is the bonus count in multiplayer and the mission number in single player.
        /// </summary>
        private static void WriteFinEnd(byte[] data, ref int idx, byte bombDiffused, byte safeBroken, byte headShots, byte killed,
            byte totalEnemies, byte last)
        {
            Serialize.SrlzByte(data, bombDiffused, ref idx);
            Serialize.SrlzByte(data, safeBroken, ref idx);
            Serialize.SrlzByte(data, headShots, ref idx);
            Serialize.SrlzByte(data, killed, ref idx);
            Serialize.SrlzByte(data, totalEnemies, ref idx);
            Serialize.SrlzByte(data, last, ref idx);
        }

        public void SendRequest_ShpAddGold(byte packageNo, string token)
        {
            // Layout: time, package number, then the token's characters as single bytes, cut at
            // TokenCharsCnt and zero-padded.
            byte[] data = TimeData(1 + CONSTANTS.TokenCharsCnt);
            data[4] = packageNo;
            for (int i = 0; i < CONSTANTS.TokenCharsCnt && i < token.Length; i++)
                data[5 + i] = (byte)token[i];
            // Apply adds the package's gold at once; package 0 and packages past the table are
            // refused.
            ApplyAndQueue(CONSTANTS.PcktID.ShpAddGold, data);
        }

        public void SendRequest_ShpExGld2Mon(byte item)
        {
            // item indexes ExGold2MoneyItems: item 2 trades 200 gold for 20000 money.
            ApplyAndQueue(CONSTANTS.PcktID.ShpExGld2Mon, ByteData(item));
        }

        public void SendRequest_ShpBuyShld(byte item)
        {
            // item indexes BuyShieldItems; a new shield extends any running one.
            ApplyAndQueue(CONSTANTS.PcktID.ShpBuyShld, ByteData(item));
        }

        public void SendRequest_ShpFillEnergy()
        {
            // Apply charges FillEnergyCost gold and fills the bar to capacity.
            ApplyAndQueue(CONSTANTS.PcktID.ShpFillEngy, TimeData(0));
        }

        public void SendRequest_ShpDayRewrd(out int amount, out byte type)
        {
            // results[0] is the amount, results[1] 0 for money or 1 for gold; both stay 0 while
            // the 24-hour wait runs.
            int[] results = ApplyAndQueue(CONSTANTS.PcktID.ShpDayRewrd, TimeData(0));
            amount = results[0];
            type = (byte)results[1];
        }

        public void SendRequest_ShpInvitCod(int inviterClientID)
        {
            byte[] data = TimeData(4);
            BitConverter.GetBytes(inviterClientID).CopyTo(data, 4);
            // Apply pays InviteRewardGold once per player, refusing negative IDs and the player's
            // own.
            ApplyAndQueue(CONSTANTS.PcktID.ShpInvitCod, data);
        }

        public void SendRequest_ATMCollect()
        {
            // Apply collects only from a Ready ATM and restarts its accrual.
            ApplyAndQueue(CONSTANTS.PcktID.ATMCollect, TimeData(0));
        }

        public void SendRequest_ATMUpgrade()
        {
            ApplyAndQueue(CONSTANTS.PcktID.ATMUpgrade, TimeData(0));
        }

        public void SendRequest_ATMHurry()
        {
            ApplyAndQueue(CONSTANTS.PcktID.ATMHurry, TimeData(0));
        }

        public void SendRequest_StrkUpgrade(int botID, byte kind)
        {
            // kind 0 upgrades rank, 1 weapon, any other value kevlar.
            ApplyAndQueue(CONSTANTS.PcktID.StrkUpgrade, ByteData((byte)botID, kind));
        }

        public void SendRequest_StrkHurry(int botID)
        {
            ApplyAndQueue(CONSTANTS.PcktID.StrkHurry, ByteData((byte)botID));
        }

        public void SendRequest_WpnUpgrade(int weaponID)
        {
            ApplyAndQueue(CONSTANTS.PcktID.WpnUpgrade, ByteData((byte)weaponID));
        }

        public void SendRequest_WpnEquipt(int weaponID, byte slot)
        {
            // Slot 1 fills the first weapon slot; any other value the second.
            ApplyAndQueue(CONSTANTS.PcktID.WpnEquipt, ByteData((byte)weaponID, slot));
        }

        public void SendRequest_WpnHurry(int weaponID)
        {
            ApplyAndQueue(CONSTANTS.PcktID.WpnHurry, ByteData((byte)weaponID));
        }

        public void SendRequest_WpnBuyAmmo(int weaponID, byte packs)
        {
            // packs times AmmoCost in money buys packs times MinAmmoPerBuy rounds: 3 AK-47 packs
            // cost 600 for 180 rounds.
            ApplyAndQueue(CONSTANTS.PcktID.WpnBuyAmmo, ByteData((byte)weaponID, packs));
        }

        public void SendRequest_EqptBuyAmmo(int equiptID, byte packs)
        {
            // Paid in gold, unlike weapon ammunition: 3 packs of Frag Grenades cost 15 gold for 6.
            ApplyAndQueue(CONSTANTS.PcktID.EqptBuyAmmo, ByteData((byte)equiptID, packs));
        }

        public void SendRequest_EqptUpgrade(int equiptID)
        {
            ApplyAndQueue(CONSTANTS.PcktID.EqptUpgrade, ByteData((byte)equiptID));
        }

        public void SendRequest_EqptEquipt(int equiptID, byte slot)
        {
            ApplyAndQueue(CONSTANTS.PcktID.EqptEquipt, ByteData((byte)equiptID, slot));
        }

        public void SendRequest_EqptHurry(int equiptID)
        {
            ApplyAndQueue(CONSTANTS.PcktID.EqptHurry, ByteData((byte)equiptID));
        }

        public void SendRequest_EqptChrgKvlr()
        {
            // Apply prices the missing armour from Prop3 at the kevlar level.
            ApplyAndQueue(CONSTANTS.PcktID.EqptChrgKvlr, TimeData(0));
        }

        public void SendRequest_RgnDiscvr(int regionID)
        {
            // Only the region right after the highest discovered one is accepted.
            ApplyAndQueue(CONSTANTS.PcktID.RgnDiscvr, ByteData((byte)regionID));
        }

        public void SendRequest_RgnHurry(int regionID)
        {
            ApplyAndQueue(CONSTANTS.PcktID.RgnHurry, ByteData((byte)regionID));
        }

        // uploads the layout of the region: towers, bomb and safe
        public void SendRequest_RgnChng(byte regionID)
        {
            // Each tower takes 8 bytes (flags, 6-byte position, rotation) and bomb and safe 6
            // each; the loop writes every entry of Client.Towers, so its length must equal
            // ClientTowersCnt.
            byte[] data = TimeData(1 + CONSTANTS.ClientTowersCnt * 8 + 12);
            int idx = 4;
            Serialize.SrlzByte(data, regionID, ref idx);
            foreach (ClientTower tower in Client.Towers)
            {
                Serialize.SrlzByte(data, (byte)tower.ExtraFlags, ref idx);
                WritePos(data, ref idx, tower.Position);
                Serialize.SrlzByte(data, tower.Rotation, ref idx);
            }
            WritePos(data, ref idx, Client.ExtraInfo[0].BombPos);
            WritePos(data, ref idx, Client.ExtraInfo[0].SafePos);
            ApplyAndQueue(CONSTANTS.PcktID.RgnChng, data);
        }

        private static void WritePos(byte[] data, ref int idx, ClientBuildingPos pos)
        {
            Serialize.SrlzShort(data, pos.X, ref idx);
            Serialize.SrlzShort(data, pos.Y, ref idx);
            Serialize.SrlzShort(data, pos.Z, ref idx);
        }

        private static ClientBuildingPos ReadPos(byte[] data, ref int idx)
        {
            // Mirrors WritePos: X, Y, Z as shorts.
            ClientBuildingPos pos;
            pos.X = Serialize.DeSrlzShort(data, ref idx);
            pos.Y = Serialize.DeSrlzShort(data, ref idx);
            pos.Z = Serialize.DeSrlzShort(data, ref idx);
            return pos;
        }

        #endregion Requests

        #region Rules

        /// <summary>
        /// The Func_ methods bind Client and Manager.CurrentTimeRough to the static rules, so
        /// callers pass only IDs.
        /// </summary>
        public int Func_EnergyCurrentAmount()
        {
            return EnergyAmount(Client, Manager.CurrentTimeRough);
        }

        public int Func_AttackCost()
        {
            return AttackCost(Client);
        }

        public int Func_AtckTrophyChange(byte result, int myTrophy, int oppTrophy)
        {
            return AtckTrophyChange(result, myTrophy, oppTrophy);
        }

        public void Func_ATMUpdateCondition()
        {
            ATMUpdateCondition(Client, Manager.CurrentTimeRough);
        }

        public int Func_ATMCurrentAmount()
        {
            return ATMAmount(Client, Manager.CurrentTimeRough);
        }

        public void Func_StrkUpdateCondition(int strikerID)
        {
            StrkUpdateCondition(Client, strikerID, Manager.CurrentTimeRough);
        }

        public void Func_WpnUpdateCondition(int weaponID)
        {
            WpnUpdateCondition(Client, weaponID, Manager.CurrentTimeRough);
        }

        public void Func_EqptUpdateCondition(int equiptID)
        {
            EqptUpdateCondition(Client, equiptID, Manager.CurrentTimeRough);
        }

        public float Func_StrkCurrentHealth(int strikerID)
        {
            return StrkCurrentHealth(Client, strikerID);
        }

        public float Func_StrkCurrentAttack(int strikerID)
        {
            // Attack follows weapon level, accuracy and therapy follow rank level, health follows
            // kevlar level.
            return Database.StrikerBots[strikerID].Attacks[Client.Strikers[strikerID - 1].WeaponLvl];
        }

        public float Func_StrkCurrentAccuracy(int strikerID)
        {
            return Database.StrikerBots[strikerID].Accuracies[Client.Strikers[strikerID - 1].RankLvl];
        }

        public float Func_StrkCurrentTherapy(int strikerID)
        {
            return StrkTherapy(Client, strikerID);
        }

        public float Func_StrkMaxHealth(int strikerID)
        {
            // Maximum values are the last table entries, level 5.
            return Last(Database.StrikerBots[strikerID].Healths);
        }

        public float Func_StrkMaxAttack(int strikerID)
        {
            return Last(Database.StrikerBots[strikerID].Attacks);
        }

        public float Func_StrkMaxAccuracy(int strikerID)
        {
            return Last(Database.StrikerBots[strikerID].Accuracies);
        }

        public float Func_StrkMaxTherapy(int strikerID)
        {
            return Last(Database.StrikerBots[strikerID].Therapies);
        }

        public bool Func_SPIsUnlocked(int missionNo)
        {
            return SPIsUnlocked(Client, missionNo);
        }

        public int Func_SPStars(int missionNo)
        {
            // Mission flags sit at index missionNo - 1.
            return SPStars(Client.ExtraInfo[0].SinglePlayerMissions[missionNo - 1]);
        }

        public int Func_SPPercents(int missionNo)
        {
            // Stars as a share: 1 gives 33, 2 gives 66, 3 gives 100.
            return Func_SPStars(missionNo) * 100 / 3;
        }

        public int Func_SPRemainingLoot(int missionNo)
        {
            // Loot stays available only until a three-star run sets LootTaken.
            if ((Client.ExtraInfo[0].SinglePlayerMissions[missionNo - 1] & ClientSinglePlayerFlags.LootTaken) != 0)
                return 0;
            return Database.SinglePlayerMissions.MissionLoots[missionNo];
        }

        public int Func_RegionLevel()
        {
            return RegionLevel(Client, Manager.CurrentTimeRough);
        }

        private static int Last(int[] values)
        {
            return values[values.Length - 1];
        }

        internal static int EnergyAmount(GameClient c, int now)
        {
            // EnergyTime is when the bar was empty; one point accrues per EnergyRecharge since
            // then, capped at capacity: EnergyTime 0 and now 3000 give 2 points. A future
            // EnergyTime gives 0.
            int amount = (now - c.ExtraInfo[0].EnergyTime) / Database.EnergyRecharge;
            return Math.Max(0, Math.Min(amount, Database.EnergyCapacity(c.XP)));
        }

        // one point less; the clock of a full bar starts now
        private static void UseEnergy(GameClient c, int now)
        {
            // Moves EnergyTime forward one recharge, first clamping an overfull clock to the
            // moment the bar became full: capacity 5, now 10000, EnergyTime 0 gives full 4000, new
            // EnergyTime 5200, leaving 4 points.
            int full = now - Database.EnergyCapacity(c.XP) * Database.EnergyRecharge;
            c.ExtraInfo[0].EnergyTime = Math.Max(c.ExtraInfo[0].EnergyTime, full) + Database.EnergyRecharge;
        }

        // a search costs more in higher leagues
        internal static int AttackCost(GameClient c)
        {
            // League 2 at level 3 costs 100 * 3 * 3 = 900 money.
            return 100 * (1 + Database.TrophyToLeague(c.Trophy)) * Database.XPtoLevel(c.XP);
        }

        // win + loss = 40 trophies; a stronger opponent gives more for a win and takes less for a loss
        internal static int AtckTrophyChange(byte result, int myTrophy, int oppTrophy)
        {
            // 20 plus one per 20 trophies of difference, truncated, kept within 2..38: 1000
            // against 1200 gives a win of 30 and a loss of -10; a difference of -30 gives 19 and
            // -21.
            int win = Math.Max(2, Math.Min(38, 20 + (oppTrophy - myTrophy) / 20));
            return result == (byte)AtckResult.Win ? win : win - 40;
        }

        internal static void ATMUpdateCondition(GameClient c, int now)
        {
            // the finish time of the upgrade becomes the start of the collection
            if (c.ExtraInfo[0].ATM.Condition == ClientItemCondition.Upgrading && c.ExtraInfo[0].ATM.LastTime <= now)
                c.ExtraInfo[0].ATM.Condition = ClientItemCondition.Ready;
        }

        internal static int ATMAmount(GameClient c, int now)
        {
            ClientATM atm = c.ExtraInfo[0].ATM;
            // Only a Ready ATM accrues; an upgrading or locked one shows 0.
            if (atm.Condition != ClientItemCondition.Ready)
                return 0;
            // long keeps elapsed seconds times rate from overflowing int: level 2 over 5400
            // seconds gives 5400 * 200 / 3600 = 300, capped at Capacity 2500; earnings past the
            // cap are not kept.
            long amount = (long)Math.Max(0, now - atm.LastTime) * Database.ATM.Rate[atm.Level] / 3600;
            return (int)Math.Min(amount, Database.ATM.Capacity[atm.Level]);
        }

        private static bool RegionReady(GameClient c, int regionID)
        {
            // Region IDs are 1-based, so regionID must be at least 1.
            return c.Regions[regionID - 1].Condition == ClientItemCondition.Ready;
        }

        // a timer that has run out ends; an item whose region is discovered is unlocked
        private static ClientItemCondition UpdateCondition(GameClient c, ClientItemCondition condition, int lastTime, int unlockRegion, int now)
        {
            // Locked items unlock at their current level once the unlock region is Ready; Ready at
            // level 0 means available but not bought, and the Upgrade to level 1 is the purchase.
            if (condition == ClientItemCondition.Locked)
                return RegionReady(c, unlockRegion) ? ClientItemCondition.Ready : condition;
            // Any other timed state, an upgrade or healing, ends when its time has passed.
            if (condition != ClientItemCondition.Ready && lastTime <= now)
                return ClientItemCondition.Ready;
            return condition;
        }

        internal static void StrkUpdateCondition(GameClient c, int id, int now)
        {
            // Player arrays are indexed by ID - 1, Database tables by ID.
            c.Strikers[id - 1].Condition = UpdateCondition(c, c.Strikers[id - 1].Condition, c.Strikers[id - 1].LastTime,
                Database.StrikerBots[id].UnlockRegionLevel, now);
        }

        internal static void WpnUpdateCondition(GameClient c, int id, int now)
        {
            c.Weapons[id - 1].Condition = UpdateCondition(c, c.Weapons[id - 1].Condition, c.Weapons[id - 1].LastTime,
                Database.Weapons[id].UnlockRegionLevel, now);
        }

        internal static void EqptUpdateCondition(GameClient c, int id, int now)
        {
            c.Equipments[id - 1].Condition = UpdateCondition(c, c.Equipments[id - 1].Condition, c.Equipments[id - 1].LastTime,
                Database.Equipments[id].UnlockRegionLevel, now);
        }

        internal static void RgnUpdateCondition(GameClient c, int now)
        {
            for (int i = 0; i < c.Regions.Length; i++)
            {
                // Only discoveries end here; Locked regions stay Locked.
                if (c.Regions[i].Condition == ClientItemCondition.Upgrading && c.Regions[i].LastTime <= now)
                    c.Regions[i].Condition = ClientItemCondition.Ready;
            }
        }

        // the highest discovered region; the next one is the only one that can be discovered
        internal static int RegionLevel(GameClient c, int now)
        {
            // Updates first so a discovery that just ended counts.
            RgnUpdateCondition(c, now);
            int level = 0;
            for (int i = 0; i < c.Regions.Length; i++)
            {
                // Takes the highest Ready index: Ready, Ready, Upgrading gives 2.
                if (c.Regions[i].Condition == ClientItemCondition.Ready)
                    level = i + 1;
            }
            return level;
        }

        private static int StrkCurrentHealth(GameClient c, int id)
        {
            return Database.StrikerBots[id].Healths[c.Strikers[id - 1].KevlarLvl];
        }

        private static int StrkTherapy(GameClient c, int id)
        {
            return Database.StrikerBots[id].Therapies[c.Strikers[id - 1].RankLvl];
        }

        internal static int SPStars(ClientSinglePlayerFlags flags)
        {
            // The highest star flag wins, whatever lower bits are set.
            if ((flags & ClientSinglePlayerFlags.Star3) != 0)
                return 3;
            if ((flags & ClientSinglePlayerFlags.Star2) != 0)
                return 2;
            return (flags & ClientSinglePlayerFlags.Star1) != 0 ? 1 : 0;
        }

        internal static bool SPIsUnlocked(GameClient c, int missionNo)
        {
            // Mission 1 is always open; mission n needs the Finished bit of mission n-1, stored at
            // index n-2.
            return missionNo == 1 || (c.ExtraInfo[0].SinglePlayerMissions[missionNo - 2] & ClientSinglePlayerFlags.Finished) != 0;
        }

        // the reward of a streak day: money that grows each day, gold on the seventh
        internal static void DayReward(int day, out int amount, out byte type)
        {
            // Days 1..6 pay 500 * day money, type 0; day 7 pays 10 gold, type 1.
            type = (byte)(day == 7 ? 1 : 0);
            amount = day == 7 ? 10 : 500 * day;
        }

        private static int XPForTime(int seconds)
        {
            // One XP plus one per ten minutes: 0 s gives 1, 3600 s gives 7, 24 hours gives 145.
            return 1 + seconds / 600;
        }

        private static bool Pay(ref int balance, int cost)
        {
            // An exact balance is enough; a refusal leaves balance unchanged, and cost 0 always
            // succeeds.
            if (balance < cost)
                return false;
            balance -= cost;
            return true;
        }

        // finishing a timer now costs gold
        private static bool Hurry(GameClient c, ref ClientItemCondition condition, ref int lastTime, int now)
        {
            // Ready and Locked items have no timer to finish; callers update the condition first,
            // so an expired timer is Ready and is not charged. 1000 seconds left cost 4 gold.
            if (condition == ClientItemCondition.Ready || condition == ClientItemCondition.Locked || !Pay(ref c.Gold, Database.TimeToGold(lastTime - now)))
                return false;
            // lastTime becomes now, so an ATM's collection counts from the hurry.
            lastTime = now;
            condition = ClientItemCondition.Ready;
            return true;
        }

        // buys or upgrades an item to its next level: cost, gate region, timer and XP
        private static bool Upgrade(GameClient c, ref int balance, ref byte level, ref ClientItemCondition condition, ref int lastTime,
            int[] costs, int[] durations, int[] gates, int now)
        {
            int next = level + 1;
            // Refused unless Ready, the next level exists in costs and gates, its gate region is
            // Ready and the balance pays costs[next].
            if (condition != ClientItemCondition.Ready || next >= costs.Length || next >= gates.Length || !RegionReady(c, gates[next])
                || !Pay(ref balance, costs[next]))
                return false;
            // The level rises when the timer starts, not when it ends.
            level = (byte)next;
            condition = ClientItemCondition.Upgrading;
            lastTime = now + durations[next];
            // AK-47 from level 1: cost 2000, 3600 seconds, 7 XP.
            c.XP += XPForTime(durations[next]);
            return true;
        }

        // Applies what a request carries to a client with the game's rules: the client before sending, the server on receipt.
        // False if the rules refuse it. results: the values the Fin and DayRewrd requests give back.
        internal static bool Apply(GameClient c, CONSTANTS.PcktID id, byte[] data, int[] results)
        {
            int idx = 0;
            // Every request begins with the sender's time, used as now by all rules; idx then
            // points at the request's own fields.
            int now = Serialize.DeSrlzInt(data, ref idx);
            switch (id)
            {
                case CONSTANTS.PcktID.UsrChngNam:
                    // Skips the mode byte.
                    idx++;
                    for (int i = 0; i < CONSTANTS.ClientNameCnt; i++)
                        c.Name[i] = Serialize.DeSrlzChar(data, ref idx);
                    return true;
                case CONSTANTS.PcktID.AtckSrch4Op:
                    // Tutorial searches cost nothing.
                    if (data[idx] == (byte)Manager.ATTACK_MODE.Tutorial)
                        return true;
                    // Energy is checked before paying, and paying comes before the energy is used,
                    // so a refusal leaves both untouched.
                    if (EnergyAmount(c, now) < 1 || !Pay(ref c.Money, AttackCost(c)))
                        return false;
                    UseEnergy(c, now);
                    return true;
                case CONSTANTS.PcktID.AtckSpfcOpp:
                    if (EnergyAmount(c, now) < 1)
                        return false;
                    UseEnergy(c, now);
                    // The log index follows the 4-byte client ID.
                    c.DefenceLogs[data[idx + 4]].Revenged = 0;
                    return true;
                case CONSTANTS.PcktID.AtckMPStart:
                    // Starting an attack ends the player's running shield now.
                    c.ShieldFinishTime = Math.Min(c.ShieldFinishTime, now);
                    return true;
                case CONSTANTS.PcktID.AtckMPFin:
                case CONSTANTS.PcktID.AtckSPFin:
                    FinishAttack(c, id == CONSTANTS.PcktID.AtckMPFin, data, idx, now, results);
                    return true;
                case CONSTANTS.PcktID.ShpAddGold:
                    // Index 0 and anything past the table are refused.
                    if (data[idx] == 0 || data[idx] >= Database.BuyGoldItems.Length)
                        return false;
                    c.Gold += Database.BuyGoldItems[data[idx]].GoldAmount;
                    return true;
                case CONSTANTS.PcktID.ShpExGld2Mon:
                    {
                        // The raw item byte indexes ExGold2MoneyItems.
                        int gold = Database.ExGold2MoneyItems[data[idx]];
                        if (!Pay(ref c.Gold, gold))
                            return false;
                        c.Money += Database.GoldToMoney(gold);
                        return true;
                    }
                case CONSTANTS.PcktID.ShpBuyShld:
                    if (!Pay(ref c.Gold, Database.BuyShieldItems[data[idx]].GoldAmount))
                        return false;
                    // Shields stack from the later of now and the current end: 1 hour left plus a
                    // 1-day shield ends 25 hours from now.
                    c.ShieldFinishTime = Math.Max(c.ShieldFinishTime, now) + Database.BuyShieldItems[data[idx]].Duration;
                    return true;
                case CONSTANTS.PcktID.ShpFillEngy:
                    if (!Pay(ref c.Gold, Database.FillEnergyCost))
                        return false;
                    // Sets the clock so a full bar has just accrued.
                    c.ExtraInfo[0].EnergyTime = now - Database.EnergyCapacity(c.XP) * Database.EnergyRecharge;
                    return true;
                case CONSTANTS.PcktID.ShpDayRewrd:
                    {
                        if (c.ExtraInfo[0].RewardFinishTime > now)
                            return false;
                        // RewardDay cycles 1..7: a stored 0 or 7 gives day 1, a stored 3 gives day
                        // 4.
                        int day = c.ExtraInfo[0].RewardDay % 7 + 1;
                        int amount;
                        byte type;
                        DayReward(day, out amount, out type);
                        if (type == 0)
                            c.Money += amount;
                        else
                            c.Gold += amount;
                        c.ExtraInfo[0].RewardDay = (byte)day;
                        // Each claim advances the day; the next claim is allowed 24 hours later.
                        c.ExtraInfo[0].RewardFinishTime = now + RewardInterval;
                        results[0] = amount;
                        results[1] = type;
                        return true;
                    }
                case CONSTANTS.PcktID.ShpInvitCod:
                    {
                        int inviter = BitConverter.ToInt32(data, idx);
                        // Tasks[0] holds the task bits; InviteRedeem marks the reward as taken.
                        ClientTasksFlags tasks = (ClientTasksFlags)c.ExtraInfo[0].Tasks[0];
                        if ((tasks & ClientTasksFlags.InviteRedeem) != 0 || inviter < 0 || inviter == c.ClientID)
                            return false;
                        c.ExtraInfo[0].Tasks[0] = (int)(tasks | ClientTasksFlags.InviteRedeem);
                        c.Gold += InviteRewardGold;
                        return true;
                    }
                case CONSTANTS.PcktID.ATMCollect:
                    // Updated first so an ATM whose upgrade just ended can collect.
                    ATMUpdateCondition(c, now);
                    if (c.ExtraInfo[0].ATM.Condition != ClientItemCondition.Ready)
                        return false;
                    c.Money += ATMAmount(c, now);
                    // Accrual restarts from now; earnings above Capacity are gone.
                    c.ExtraInfo[0].ATM.LastTime = now;
                    return true;
                case CONSTANTS.PcktID.ATMUpgrade:
                    ATMUpdateCondition(c, now);
                    // The ATM is paid in money; level 1 costs 0 and is instant.
                    return Upgrade(c, ref c.Money, ref c.ExtraInfo[0].ATM.Level, ref c.ExtraInfo[0].ATM.Condition, ref c.ExtraInfo[0].ATM.LastTime,
                        Database.ATM.UpgradeCost, Database.ATM.UpgradeDuration, Database.ATM.MaxUpgradeRegionLevels, now);
                case CONSTANTS.PcktID.ATMHurry:
                    ATMUpdateCondition(c, now);
                    return Hurry(c, ref c.ExtraInfo[0].ATM.Condition, ref c.ExtraInfo[0].ATM.LastTime, now);
                case CONSTANTS.PcktID.StrkUpgrade:
                    {
                        int bot = data[idx];
                        StrkUpdateCondition(c, bot, now);
                        // ClientStriker is a struct, so s is a copy: the changes reach the player
                        // only through the write-back below.
                        ClientStriker s = c.Strikers[bot - 1];
                        Database.StrikerBotData d = Database.StrikerBots[bot];
                        byte kind = data[idx + 1];
                        // kind 0 rank, 1 weapon, other kevlar; one condition and timer cover all
                        // three, so only one upgrade runs at a time.
                        int level = kind == 0 ? s.RankLvl : kind == 1 ? s.WeaponLvl : s.KevlarLvl;
                        int[] costs = kind == 0 ? d.UpCostR : kind == 1 ? d.UpCostW : d.UpCostK;
                        int[] durations = kind == 0 ? d.UpDurR : kind == 1 ? d.UpDurW : d.UpDurK;
                        // Cost and duration are read at the current level, the gate at the level
                        // being reached: bot 1's first rank level costs 1000 and 60 seconds,
                        // giving 1 XP.
                        if (s.Condition != ClientItemCondition.Ready || level >= costs.Length || level + 1 >= d.MaxUpgradeRegionLevels.Length
                            || !RegionReady(c, d.MaxUpgradeRegionLevels[level + 1]) || !Pay(ref c.Money, costs[level]))
                            return false;
                        if (kind == 0)
                            s.RankLvl++;
                        else if (kind == 1)
                            s.WeaponLvl++;
                        else
                            s.KevlarLvl++;
                        s.Condition = kind == 0 ? ClientItemCondition.UpgradingRnk : kind == 1 ? ClientItemCondition.UpgradingWpn : ClientItemCondition.UpgradingKvl;
                        s.LastTime = now + durations[level];
                        c.Strikers[bot - 1] = s;
                        c.XP += XPForTime(durations[level]);
                        return true;
                    }
                case CONSTANTS.PcktID.StrkHurry:
                    StrkUpdateCondition(c, data[idx], now);
                    // ref on the array element changes the player directly, unlike the copy used
                    // for upgrades.
                    return Hurry(c, ref c.Strikers[data[idx] - 1].Condition, ref c.Strikers[data[idx] - 1].LastTime, now);
                case CONSTANTS.PcktID.WpnUpgrade:
                    {
                        int w = data[idx];
                        WpnUpdateCondition(c, w, now);
                        Database.WeaponData d = Database.Weapons[w];
                        // Weapons are paid in money, from the weapon's own cost, duration and gate
                        // arrays.
                        return Upgrade(c, ref c.Money, ref c.Weapons[w - 1].Level, ref c.Weapons[w - 1].Condition, ref c.Weapons[w - 1].LastTime,
                            d.UpgradeCost, d.UpgradeDuration, d.MaxUpgradeRegionLevels, now);
                    }
                case CONSTANTS.PcktID.WpnEquipt:
                    // Level 0 means not owned; an upgrading weapon can still be equipped.
                    if (c.Weapons[data[idx] - 1].Level == 0)
                        return false;
                    if (data[idx + 1] == 1)
                        c.ExtraInfo[0].WeaponSlot1 = data[idx];
                    else
                        c.ExtraInfo[0].WeaponSlot2 = data[idx];
                    return true;
                case CONSTANTS.PcktID.WpnHurry:
                    WpnUpdateCondition(c, data[idx], now);
                    return Hurry(c, ref c.Weapons[data[idx] - 1].Condition, ref c.Weapons[data[idx] - 1].LastTime, now);
                case CONSTANTS.PcktID.WpnBuyAmmo:
                    if (!Pay(ref c.Money, data[idx + 1] * Database.Weapons[data[idx]].AmmoCost))
                        return false;
                    // packs * AmmoCost is paid in money.
                    c.Weapons[data[idx] - 1].Ammo += (uint)(data[idx + 1] * Database.Weapons[data[idx]].MinAmmoPerBuy);
                    return true;
                case CONSTANTS.PcktID.EqptBuyAmmo:
                    if (!Pay(ref c.Gold, data[idx + 1] * Database.Equipments[data[idx]].AmmoCost))
                        return false;
                    // Equipment stock is paid in gold.
                    c.Equipments[data[idx] - 1].Count += (short)(data[idx + 1] * Database.Equipments[data[idx]].MinCountPerBuy);
                    return true;
                case CONSTANTS.PcktID.EqptUpgrade:
                    {
                        int e = data[idx];
                        EqptUpdateCondition(c, e, now);
                        Database.EquiptData d = Database.Equipments[e];
                        // Equipment upgrades are paid in gold.
                        return Upgrade(c, ref c.Gold, ref c.Equipments[e - 1].Level, ref c.Equipments[e - 1].Condition, ref c.Equipments[e - 1].LastTime,
                            d.UpgradeCost, d.UpgradeDuration, d.MaxUpgradeRegionLevels, now);
                    }
                case CONSTANTS.PcktID.EqptEquipt:
                    if (c.Equipments[data[idx] - 1].Level == 0)
                        return false;
                    if (data[idx + 1] == 1)
                        c.ExtraInfo[0].EquiptSlot1 = data[idx];
                    else
                        c.ExtraInfo[0].EquiptSlot2 = data[idx];
                    return true;
                case CONSTANTS.PcktID.EqptHurry:
                    EqptUpdateCondition(c, data[idx], now);
                    return Hurry(c, ref c.Equipments[data[idx] - 1].Condition, ref c.Equipments[data[idx] - 1].LastTime, now);
                case CONSTANTS.PcktID.EqptChrgKvlr:
                    {
                        int kevlar = (int)EquiptID.Kevlar;
                        // Prop3 at the kevlar level times the missing percent, rounded to even, at
                        // least 1: level 2 at 40% costs 15 * 60 / 100 = 9; at 70% 4.5 rounds to 4;
                        // a full kevlar still costs 1.
                        int cost = Math.Max((int)Math.Round(Database.Equipments[kevlar].Prop3[c.Equipments[kevlar - 1].Level] * (100 - c.ExtraInfo[0].KevlarPercent) / 100f), 1);
                        if (!Pay(ref c.Gold, cost))
                            return false;
                        c.ExtraInfo[0].KevlarPercent = 100;
                        return true;
                    }
                case CONSTANTS.PcktID.RgnDiscvr:
                    {
                        int r = data[idx];
                        // Only the region right after RegionLevel, still Locked, can be
                        // discovered: region 2 after region 1 costs 50000, takes 24 hours and
                        // gives 145 XP.
                        if (r - RegionLevel(c, now) != 1 || c.Regions[r - 1].Condition != ClientItemCondition.Locked
                            || !Pay(ref c.Money, Database.Regiondata.DiscoveryCost[r]))
                            return false;
                        c.Regions[r - 1].Condition = ClientItemCondition.Upgrading;
                        c.Regions[r - 1].LastTime = now + Database.Regiondata.DiscoveryDuration[r];
                        c.XP += XPForTime(Database.Regiondata.DiscoveryDuration[r]);
                        return true;
                    }
                case CONSTANTS.PcktID.RgnHurry:
                    // Updated first so a discovery that already ended is Ready and is not charged.
                    RgnUpdateCondition(c, now);
                    return Hurry(c, ref c.Regions[data[idx] - 1].Condition, ref c.Regions[data[idx] - 1].LastTime, now);
                case CONSTANTS.PcktID.RgnChng:
                    {
                        byte region = Serialize.DeSrlzByte(data, ref idx);
                        // The target region must be discovered; RegionID switches before the
                        // layout is read.
                        if (!RegionReady(c, region))
                            return false;
                        c.RegionID = region;
                        // Reads as many towers as the player has, in SendRequest_RgnChng's layout.
                        for (int i = 0; i < c.Towers.Length; i++)
                        {
                            c.Towers[i].ExtraFlags = (ClientBuildingExtraFlags)Serialize.DeSrlzByte(data, ref idx);
                            c.Towers[i].Position = ReadPos(data, ref idx);
                            c.Towers[i].Rotation = Serialize.DeSrlzByte(data, ref idx);
                        }
                        c.ExtraInfo[0].BombPos = ReadPos(data, ref idx);
                        c.ExtraInfo[0].SafePos = ReadPos(data, ref idx);
                        return true;
                    }
            }
            // IDs without rules, such as login, ping or list requests, are accepted unchanged.
            return true;
        }

        // what the attack left (ammo, equipment, kevlar, wounded strikers) and what it won
        private static void FinishAttack(GameClient c, bool multiPlayer, byte[] data, int idx, int now, int[] results)
        {
            uint primAmmo = Serialize.DeSrlzUint(data, ref idx);
            uint secAmmo = Serialize.DeSrlzUint(data, ref idx);
            short primEqCount = Serialize.DeSrlzShort(data, ref idx);
            short secEqCount = Serialize.DeSrlzShort(data, ref idx);
            // The kevlar percent left after the battle is stored straight away.
            c.ExtraInfo[0].KevlarPercent = Serialize.DeSrlzByte(data, ref idx);
            byte[] bots = { Serialize.DeSrlzByte(data, ref idx), Serialize.DeSrlzByte(data, ref idx), Serialize.DeSrlzByte(data, ref idx) };
            if (multiPlayer)
                idx += 3; // levels: for the defender's log
            ClientExtraInfo info = c.ExtraInfo[0];
            // Remaining counts replace the stock of the equipped items; slot 0 means empty and is
            // skipped.
            if (info.WeaponSlot1 != 0)
                c.Weapons[info.WeaponSlot1 - 1].Ammo = primAmmo;
            if (info.WeaponSlot2 != 0)
                c.Weapons[info.WeaponSlot2 - 1].Ammo = secAmmo;
            if (info.EquiptSlot1 != 0)
                c.Equipments[info.EquiptSlot1 - 1].Count = primEqCount;
            if (info.EquiptSlot2 != 0)
                c.Equipments[info.EquiptSlot2 - 1].Count = secEqCount;
            for (int i = 0; i < bots.Length; i++)
            {
                // Health is read before the empty-slot test so idx stays aligned past bots with ID
                // 0.
                short health = Serialize.DeSrlzShort(data, ref idx);
                if (bots[i] == 0)
                    continue;
                StrkUpdateCondition(c, bots[i], now);
                // Any bot below full health for its kevlar level starts healing for its rank's
                // therapy time.
                if (health < StrkCurrentHealth(c, bots[i]))
                {
                    c.Strikers[bots[i] - 1].Condition = ClientItemCondition.Healing;
                    c.Strikers[bots[i] - 1].LastTime = now + StrkTherapy(c, bots[i]);
                }
            }
            int bomb = Serialize.DeSrlzByte(data, ref idx);
            int safe = Serialize.DeSrlzByte(data, ref idx);
            idx++; // head shots
            int killed = Serialize.DeSrlzByte(data, ref idx);
            int total = Serialize.DeSrlzByte(data, ref idx);
            int last = Serialize.DeSrlzByte(data, ref idx);

            // a star each for the bomb, the safe and all the defenders; the percent counts the defenders killed
            int stars = bomb + safe + (killed >= total ? 1 : 0);
            // Bomb 1, safe 0, 3 of 6 killed: stars 1, percent (100 + 0 + 50) / 3 = 50. No
            // defenders counts as 100 for that part.
            int percent = (100 * bomb + 100 * safe + (total > 0 ? 100 * Math.Min(killed, total) / total : 100)) / 3;
            int loot;
            if (multiPlayer)
            {
                int oppMoney = Serialize.DeSrlzInt(data, ref idx);
                int oppTrophy = Serialize.DeSrlzInt(data, ref idx);
                // 10000 money at 50% gives 10000 * 0.25 * 50 / 100 = 1250, truncated.
                loot = (int)(oppMoney * Database.LootPercent * percent / 100);
                // Only three stars count as a win.
                int trophy = AtckTrophyChange((byte)(stars == 3 ? AtckResult.Win : AtckResult.Loose), c.Trophy, oppTrophy);
                // Trophies never go below 0.
                c.Trophy = Math.Max(0, c.Trophy + trophy);
                // The prize uses the league reached after this change.
                int prize = stars == 3 ? Database.Leagues[Database.TrophyToLeague(c.Trophy)].PrizeMoney : 0;
                if (stars == 3)
                    c.ExtraInfo[0].SuccesfulAttacks++;
                // last is the number of bonus items gathered.
                c.Gold += last * BonusGoldAmount;
                results[2] = loot + prize;
                results[3] = trophy;
            }
            else
            {
                ClientSinglePlayerFlags flags = c.ExtraInfo[0].SinglePlayerMissions[last - 1];
                // last is the mission number; loot is paid on each run until a three-star run sets
                // LootTaken.
                loot = (flags & ClientSinglePlayerFlags.LootTaken) != 0 ? 0 : Database.SinglePlayerMissions.MissionLoots[last] * percent / 100;
                // Flags are only added, so a weaker rerun never removes stars.
                if (stars >= 1)
                    flags |= ClientSinglePlayerFlags.Finished | ClientSinglePlayerFlags.Star1;
                if (stars >= 2)
                    flags |= ClientSinglePlayerFlags.Star2;
                if (stars == 3)
                    flags |= ClientSinglePlayerFlags.Star3 | ClientSinglePlayerFlags.LootTaken;
                c.ExtraInfo[0].SinglePlayerMissions[last - 1] = flags;
                results[2] = loot;
            }
            results[0] = percent;
            results[1] = loot;
            // results[2] is the money actually added.
            c.Money += results[2];
        }

        // the defender's side of a multiplayer attack: the newest defence log, lost money and trophies
        internal static void Defended(GameClient defender, GameClient attacker, byte[] data, int[] results)
        {
            // Needs the same multiplayer finish data and the results FinishAttack filled from it.
            int now = BitConverter.ToInt32(data, 0);
            // 17 = time 4, two ammo counts 8, two equipment counts 4, kevlar 1; bot IDs and then
            // levels follow.
            int idx = 4 + 13; // after the time, ammo, equipment counts and kevlar
            ClientMessageLogs log = new ClientMessageLogs();
            log.FstBot.ID = data[idx];
            log.SecBot.ID = data[idx + 1];
            log.ThrBot.ID = data[idx + 2];
            log.FstBot.Level = data[idx + 3];
            log.SecBot.Level = data[idx + 4];
            log.ThrBot.Level = data[idx + 5];
            log.Percent = (byte)results[0];
            log.AttackerClientID = attacker.ClientID;
            // The defender's change, stored plus 128: a +30 win for the other side is stored as
            // 98.
            log.TrophyChange = (byte)(128 - results[3]);
            // The defender loses the loot only, not the league prize, and never more money than
            // they hold.
            log.MoneyChange = Math.Min(results[1], defender.Money);
            log.AttackTime = now;
            log.Revenged = 1;
            // Shifts every log down one place, dropping the oldest, and puts the new one at 0.
            Array.Copy(defender.DefenceLogs, 0, defender.DefenceLogs, 1, defender.DefenceLogs.Length - 1);
            defender.DefenceLogs[0] = log;
            defender.Money -= log.MoneyChange;
            // A lost attack (negative change) gives the defender trophies and counts as a
            // successful defence; trophies never go below 0.
            defender.Trophy = Math.Max(0, defender.Trophy - results[3]);
            if (results[3] < 0)
                defender.ExtraInfo[0].SuccesfulDefences++;
        }

        #endregion Rules
    }
}
