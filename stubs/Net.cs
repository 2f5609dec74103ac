// Stand-in for XNA's Microsoft.Xna.Framework.Net (Xbox LIVE / System Link sessions and game invites), which
// MonoGame lacks. Sessions run over loopback TCP on 127.0.0.1 so that copies of the program on one machine can
// host, find, join and exchange packets: a host listens on a free port and announces itself with a small file in
// the folder named by SELBEVEX_NET_DIR (default <temp>/selbevex-net), which is where Find looks and where
// Guide.ShowGameInvite leaves invites for other running copies. Packets are length-prefixed frames; the first frame
// each way is a handshake carrying the gamertag (and, from the host, the session properties). Socket threads queue
// what they see and Update raises it as events on the calling thread.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = 3,
        Chat = 4
    }

    public enum NetworkSessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
        RemovedByHost,
        Disconnected
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; }
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            EndReason = endReason;
        }

        public NetworkSessionEndReason EndReason { get; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
    }

    public sealed class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        // Set on a host's properties so that a change rewrites its announcement.
        internal Action Changed;

        public int? this[int index]
        {
            get { return values[index]; }
            set
            {
                values[index] = value;
                if (Changed != null)
                {
                    Changed();
                }
            }
        }

        internal string Format()
        {
            return string.Join(",", values.Select(v => v.HasValue ? v.Value.ToString(CultureInfo.InvariantCulture) : ""));
        }

        internal static NetworkSessionProperties Parse(string text)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            string[] parts = text.Split(',');
            for (int i = 0; i < properties.values.Length; i++)
            {
                if (parts[i] != "")
                {
                    properties.values[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
                }
            }
            return properties;
        }

        internal bool Matches(NetworkSessionProperties wanted)
        {
            return wanted == null || Enumerable.Range(0, values.Length).All(i => wanted.values[i] == null || wanted.values[i] == values[i]);
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(string gamertag, bool isLocal)
        {
            Gamertag = gamertag;
            IsLocal = isLocal;
        }

        public bool IsLocal { get; }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        readonly NetworkSession session;
        readonly Queue<KeyValuePair<byte[], NetworkGamer>> inbox = new Queue<KeyValuePair<byte[], NetworkGamer>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag) : base(gamertag, true)
        {
            this.session = session;
        }

        public bool IsDataAvailable
        {
            get { lock (inbox) return inbox.Count > 0; }
        }

        // Sends the writer's bytes to every remote gamer and empties the writer.
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            session.Send(data.TakeBytes());
        }

        // Fills data with the oldest received packet and returns its length.
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<byte[], NetworkGamer> packet;
            lock (inbox)
            {
                packet = inbox.Dequeue();
            }
            data.Fill(packet.Key);
            sender = packet.Value;
            return packet.Key.Length;
        }

        internal void Deliver(byte[] data, NetworkGamer sender)
        {
            lock (inbox)
            {
                inbox.Enqueue(new KeyValuePair<byte[], NetworkGamer>(data, sender));
            }
        }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream())
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        internal byte[] TakeBytes()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream())
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        internal void Fill(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    public sealed class AvailableNetworkSession
    {
        internal AvailableNetworkSession(int port, string hostGamertag)
        {
            Port = port;
            HostGamertag = hostGamertag;
        }

        internal int Port { get; }

        public string HostGamertag { get; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class NetworkSession : IDisposable
    {
        enum Change
        {
            Joined,
            Left,
            Ended
        }

        // One TCP connection to a remote gamer.
        sealed class Peer
        {
            readonly TcpClient client;
            readonly BinaryReader reader;
            readonly BinaryWriter writer;

            public Peer(TcpClient client)
            {
                this.client = client;
                client.NoDelay = true;
                reader = new BinaryReader(client.GetStream());
                writer = new BinaryWriter(client.GetStream());
            }

            public NetworkGamer Gamer;

            public byte[] ReadFrame()
            {
                int length = reader.ReadInt32();
                byte[] data = reader.ReadBytes(length);
                if (data.Length < length)
                {
                    throw new EndOfStreamException();
                }
                return data;
            }

            public void WriteFrame(byte[] data)
            {
                lock (writer)
                {
                    writer.Write(data.Length);
                    writer.Write(data);
                    writer.Flush();
                }
            }

            public void Close()
            {
                try
                {
                    client.Client.Shutdown(SocketShutdown.Both);
                }
                catch
                {
                }
                client.Close();
            }
        }

        static readonly object inviteLock = new object();
        static NetworkSession lastHosted;
        static int invitedPort;

        readonly object sync = new object();
        readonly LocalNetworkGamer localGamer;
        readonly GamerCollection<LocalNetworkGamer> localGamers;
        readonly List<Peer> peers = new List<Peer>();
        readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        readonly Queue<KeyValuePair<Change, NetworkGamer>> pending = new Queue<KeyValuePair<Change, NetworkGamer>>();
        volatile bool disposed;

        // Host only.
        NetworkSessionType sessionType;
        TcpListener listener;
        int port;
        string announcement;

        NetworkSession(NetworkSessionProperties properties)
        {
            SessionProperties = properties;
            localGamer = new LocalNetworkGamer(this, Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
            localGamers = new GamerCollection<LocalNetworkGamer>(new[] { localGamer });
            pending.Enqueue(new KeyValuePair<Change, NetworkGamer>(Change.Joined, localGamer));
        }

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;
        // No game is ever started or ended here, so this is never raised.
        public event EventHandler<GameEndedEventArgs> GameEnded
        {
            add { }
            remove { }
        }

        public NetworkSessionProperties SessionProperties { get; }

        public bool AllowJoinInProgress { get; set; }

        public bool IsDisposed
        {
            get { return disposed; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return localGamers; }
        }

        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { lock (sync) return new GamerCollection<NetworkGamer>(remoteGamers.ToList()); }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { lock (sync) return new GamerCollection<NetworkGamer>(new NetworkGamer[] { localGamer }.Concat(remoteGamers).ToList()); }
        }

        static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("SELBEVEX_NET_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "selbevex-net");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        // Hosts a session on a free loopback port and announces it where Find looks.
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            // maxLocalGamers and maxGamers are ignored, so any number of clients can join. XNA
            // refuses joins once the session holds maxGamers.
            NetworkSession session = new NetworkSession(new NetworkSessionProperties());
            session.sessionType = sessionType;
            session.listener = new TcpListener(IPAddress.Loopback, 0);
            session.listener.Start();
            session.port = ((IPEndPoint)session.listener.LocalEndpoint).Port;
            session.announcement = Path.Combine(Folder, "session-" + Environment.ProcessId + "-" + session.port + ".txt");
            session.SessionProperties.Changed = session.Announce;
            session.Announce();
            new Thread(session.AcceptLoop) { IsBackground = true }.Start();
            lock (inviteLock)
            {
                lastHosted = session;
            }
            return session;
        }

        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            return Find(sessionType, 1, searchProperties);
        }

        // Lists the live announced sessions of this type whose properties match every non-null search property.
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (string file in Directory.GetFiles(Folder, "session-*.txt"))
            {
                string[] lines;
                try
                {
                    lines = File.ReadAllLines(file);
                }
                catch (IOException)
                {
                    continue;
                }
                if (lines[2] != sessionType.ToString() || !NetworkSessionProperties.Parse(lines[4]).Matches(searchProperties))
                {
                    continue;
                }
                int hostPort = int.Parse(lines[0]);
                if (!IsAlive(int.Parse(lines[1]), hostPort))
                {
                    File.Delete(file);
                    continue;
                }
                found.Add(new AvailableNetworkSession(hostPort, lines[3]));
            }
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            return Join(availableSession.Port);
        }

        // Joins the session named by the last invite raised through InviteAccepted.
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            int hostPort;
            lock (inviteLock)
            {
                hostPort = invitedPort;
            }
            if (hostPort == 0)
            {
                throw new InvalidOperationException("No game invite has been accepted.");
            }
            return Join(hostPort);
        }

        static NetworkSession Join(int hostPort)
        {
            TcpClient client = new TcpClient();
            Peer host;
            string[] reply;
            try
            {
                client.Connect(IPAddress.Loopback, hostPort);
                host = new Peer(client);
                host.WriteFrame(Encoding.UTF8.GetBytes(Gamer.SignedInGamers[PlayerIndex.One].Gamertag));
                reply = Encoding.UTF8.GetString(host.ReadFrame()).Split('\n');
            }
            catch
            {
                client.Close();
                throw;
            }
            NetworkSession session = new NetworkSession(NetworkSessionProperties.Parse(reply[1]));
            host.Gamer = new NetworkGamer(reply[0], false);
            // A client connects only to the host, so its RemoteGamers hold the host alone and it
            // never learns of other clients. In XNA, every machine sees every gamer in the
            // session.
            session.peers.Add(host);
            session.pending.Enqueue(new KeyValuePair<Change, NetworkGamer>(Change.Joined, host.Gamer));
            new Thread(() => session.Receive(host)) { IsBackground = true }.Start();
            return session;
        }

        // Raises, on the calling thread, what the connections have seen since the last call.
        public void Update()
        {
            // Unlike XNA, where Update also does the session's sending and receiving, packets here
            // move on background threads and reach the inbox whether or not Update is called. Only
            // the joined, left and ended events wait for it.
            List<KeyValuePair<Change, NetworkGamer>> changes;
            lock (sync)
            {
                changes = pending.ToList();
                pending.Clear();
                foreach (KeyValuePair<Change, NetworkGamer> change in changes)
                {
                    if (change.Key == Change.Joined && !change.Value.IsLocal)
                    {
                        remoteGamers.Add(change.Value);
                    }
                    if (change.Key != Change.Joined)
                    {
                        remoteGamers.Remove(change.Value);
                    }
                }
            }
            foreach (KeyValuePair<Change, NetworkGamer> change in changes)
            {
                if (disposed)
                {
                    return;
                }
                if (change.Key == Change.Joined && GamerJoined != null)
                {
                    GamerJoined(this, new GamerJoinedEventArgs(change.Value));
                }
                if (change.Key == Change.Left && GamerLeft != null)
                {
                    GamerLeft(this, new GamerLeftEventArgs(change.Value));
                }
                if (change.Key == Change.Ended && SessionEnded != null)
                {
                    // The reason given is always HostEndedSession, whatever closed the host's
                    // connection. XNA reports among its end reasons, such as Disconnected.
                    SessionEnded(this, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession));
                }
            }
        }

        // Closes the connections and, on a host, the listener and the announcement.
        public void Dispose()
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                if (listener != null)
                {
                    listener.Stop();
                    File.Delete(announcement);
                }
                foreach (Peer peer in peers)
                {
                    peer.Close();
                }
                peers.Clear();
            }
            lock (inviteLock)
            {
                if (lastHosted == this)
                {
                    lastHosted = null;
                }
            }
        }

        internal void Send(byte[] data)
        {
            Peer[] targets;
            lock (sync)
            {
                targets = peers.ToArray();
            }
            foreach (Peer peer in targets)
            {
                try
                {
                    peer.WriteFrame(data);
                }
                catch
                {
                    // A dropped connection is reported by its receive thread.
                }
            }
        }

        // Leaves an invite to the most recently created live session of this process for other running copies.
        internal static void SendInvite()
        {
            NetworkSession host;
            lock (inviteLock)
            {
                host = lastHosted;
            }
            if (host == null)
            {
                return;
            }
            string folder = Folder;
            string temp = Path.Combine(folder, "tmp-" + Guid.NewGuid().ToString("N"));
            File.WriteAllLines(temp, new[] { host.port.ToString(CultureInfo.InvariantCulture), host.localGamer.Gamertag });
            File.Move(temp, Path.Combine(folder, "invite-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N") + ".txt"));
        }

        // Takes the invites other processes left (each one once) and raises InviteAccepted for those still live.
        internal static void AcceptInvites()
        {
            string folder = Folder;
            foreach (string file in Directory.GetFiles(folder, "invite-*.txt"))
            {
                int senderId = int.Parse(Path.GetFileName(file).Split('-')[1]);
                if (senderId == Environment.ProcessId)
                {
                    continue;
                }
                string claimed = Path.Combine(folder, "claimed-" + Environment.ProcessId + "-" + Path.GetFileName(file));
                string[] lines;
                try
                {
                    File.Move(file, claimed);
                    lines = File.ReadAllLines(claimed);
                    File.Delete(claimed);
                }
                catch (IOException)
                {
                    continue;
                }
                int hostPort = int.Parse(lines[0]);
                if (!IsAlive(senderId, hostPort))
                {
                    continue;
                }
                lock (inviteLock)
                {
                    invitedPort = hostPort;
                }
                if (InviteAccepted != null)
                {
                    InviteAccepted(null, new InviteAcceptedEventArgs());
                }
            }
        }

        static bool IsAlive(int processId, int hostPort)
        {
            try
            {
                Process.GetProcessById(processId).Dispose();
                using (TcpClient probe = new TcpClient())
                {
                    probe.Connect(IPAddress.Loopback, hostPort);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        void Announce()
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }
                string temp = Path.Combine(Path.GetDirectoryName(announcement), "tmp-" + Guid.NewGuid().ToString("N"));
                File.WriteAllLines(temp, new[]
                {
                    port.ToString(CultureInfo.InvariantCulture),
                    Environment.ProcessId.ToString(CultureInfo.InvariantCulture),
                    sessionType.ToString(),
                    localGamer.Gamertag,
                    SessionProperties.Format()
                });
                File.Move(temp, announcement, true);
            }
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => HostPeer(client)) { IsBackground = true }.Start();
                }
            }
            catch
            {
                // The listener was stopped by Dispose.
            }
        }

        // Handshake with a joining client: its gamertag in, ours and the session properties out.
        void HostPeer(TcpClient client)
        {
            Peer peer = new Peer(client);
            try
            {
                string gamertag = Encoding.UTF8.GetString(peer.ReadFrame());
                lock (sync)
                {
                    if (disposed)
                    {
                        peer.Close();
                        return;
                    }
                    peer.WriteFrame(Encoding.UTF8.GetBytes(localGamer.Gamertag + "\n" + SessionProperties.Format()));
                    peer.Gamer = new NetworkGamer(gamertag, false);
                    peers.Add(peer);
                    pending.Enqueue(new KeyValuePair<Change, NetworkGamer>(Change.Joined, peer.Gamer));
                }
            }
            catch
            {
                // A Find probe, or a client that went away during the handshake.
                peer.Close();
                return;
            }
            Receive(peer);
        }

        void Receive(Peer peer)
        {
            try
            {
                while (true)
                {
                    localGamer.Deliver(peer.ReadFrame(), peer.Gamer);
                }
            }
            catch
            {
            }
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }
                peer.Close();
                peers.Remove(peer);
                pending.Enqueue(new KeyValuePair<Change, NetworkGamer>(listener != null ? Change.Left : Change.Ended, peer.Gamer));
            }
        }
    }
}
