// Stand-in for the game's servers: the login, world and battle services on 127.0.0.1, sharing one in-memory state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using NFCoreEx;
using Protocols;
using SharpServer;

namespace StandInServer
{
    /// <summary>
    /// Start opens the three services; the world and battle ports are free ports that AckLogin and
    /// NtfBattleLoad name. All requests run one at a time under one lock.
    /// </summary>
    public sealed class GameServer
    {
        public const string Host = "127.0.0.1";

        internal readonly object Lock = new object();
        internal readonly State State = new State();
        internal readonly Random Random = new Random();
        private readonly List<TcpListener> m_listeners = new List<TcpListener>();
        private readonly List<Connection> m_connections = new List<Connection>();
        internal LoginService Login;
        internal WorldService World;
        internal BattleService Battle;

        public int LoginPort { get; private set; }
        public int WorldPort { get; private set; }
        public int BattlePort { get; private set; }

        // Client versions below this are refused (null: any); the maintenance plan that ReqCheckVersion hands out.
        public string MinClientVersion { get; set; }
        public long MaintainingTime { get; set; }
        public int MaintenanceMinutes { get; set; }
        // How long a team waits in matching before the battle fills with AI players.
        public int MatchSeconds { get; set; } = 3;

        // loginPort 0 takes a free port. assetsRoot holds Config/ (the tables the game ships); null: found upward from here.
        public void Start(int loginPort = 20010, string assetsRoot = null)
        {
            LoadTables(assetsRoot ?? FindAssets());
            Login = new LoginService(this);
            World = new WorldService(this);
            Battle = new BattleService(this);
            LoginPort = Listen(loginPort, Login);
            // A restart after Stop listens on the same world and battle ports again.
            WorldPort = Listen(WorldPort, World);
            BattlePort = Listen(BattlePort, Battle);
        }

        public void Stop()
        {
            lock (Lock)
            {
                foreach (TcpListener listener in m_listeners)
                {
                    listener.Stop();
                }
                foreach (Connection connection in m_connections.ToArray())
                {
                    connection.Close();
                }
                Battle?.StopTimers();
            }
        }

        internal static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static string FindAssets()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string assets = Path.Combine(dir.FullName, "Assets");
                if (File.Exists(Path.Combine(assets, "Config", "Classes.txt")))
                {
                    return assets;
                }
            }
            throw new DirectoryNotFoundException("No Assets/Config/Classes.txt above " + AppContext.BaseDirectory);
        }

        // The same tables the client reads, through the same element manager.
        private static void LoadTables(string assetsRoot)
        {
            NFCElementManager.Instance.Load(string.Empty, path => File.ReadAllText(Path.Combine(assetsRoot, (string)path)));
        }

        private int Listen(int port, Service service)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            m_listeners.Add(listener);
            new Thread(() => Accept(listener, service)) { IsBackground = true, Name = service.GetType().Name }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void Accept(TcpListener listener, Service service)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                socket.NoDelay = true;
                var connection = new Connection(this, service, socket);
                lock (Lock)
                {
                    m_connections.Add(connection);
                }
                new Thread(connection.Receive) { IsBackground = true }.Start();
            }
        }

        internal void Closed(Connection connection)
        {
            lock (Lock)
            {
                if (m_connections.Remove(connection))
                {
                    connection.Service.OnClosed(connection);
                }
            }
        }
    }

    /// <summary>One client connection: frames in on its own thread, handled under the server lock.</summary>
    internal sealed class Connection
    {
        public readonly Service Service;
        public Player Player;
        public Battle Battle;
        // Login service: what the last pre-step of this connection handed out.
        public long Timestamp;
        public string PendingAccount;
        public string PendingSalt;

        private readonly GameServer m_server;
        private readonly Socket m_socket;
        private readonly NetworkStream m_stream;
        private readonly object m_sendLock = new object();

        public Connection(GameServer server, Service service, Socket socket)
        {
            m_server = server;
            Service = service;
            m_socket = socket;
            m_stream = new NetworkStream(socket, true);
        }

        public void Send(IMessage message, uint serial = 0)
        {
            try
            {
                lock (m_sendLock)
                {
                    Frame.Write(m_stream, MessageTable.Get().GetId(message), serial, message.ToByteArray());
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        public void Close()
        {
            try
            {
                m_socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
            m_stream.Dispose();
        }

        public void Receive()
        {
            try
            {
                int id;
                uint serial;
                byte[] payload;
                while (Frame.Read(m_stream, out id, out serial, out payload))
                {
                    IMessage message;
                    if (!MessageTable.Get().TryParse(id, payload, out message))
                    {
                        continue;
                    }
                    lock (m_server.Lock)
                    {
                        Service.Handle(this, message, serial);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidDataException)
            {
            }
            Close();
            m_server.Closed(this);
        }
    }

    /// <summary>A service answers each message type with its handler; other types are dropped.</summary>
    internal abstract class Service
    {
        protected readonly GameServer Server;
        private readonly Dictionary<Type, Action<Connection, IMessage, uint>> m_handlers = new Dictionary<Type, Action<Connection, IMessage, uint>>();

        protected Service(GameServer server)
        {
            Server = server;
        }

        protected State State
        {
            get { return Server.State; }
        }

        protected void On<T>(Action<Connection, T, uint> handler) where T : IMessage
        {
            m_handlers[typeof(T)] = (c, m, s) => handler(c, (T)m, s);
        }

        public void Handle(Connection connection, IMessage message, uint serial)
        {
            Action<Connection, IMessage, uint> handler;
            if (m_handlers.TryGetValue(message.GetType(), out handler))
            {
                handler(connection, message, serial);
            }
        }

        public virtual void OnClosed(Connection connection)
        {
        }
    }
}
