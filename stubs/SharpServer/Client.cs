// Stand-in for the SharpServer network library's Client and its peer: connects with retries, reconnects after a lost link.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using UnityEngine;

namespace SharpServer
{
    /// <summary>
    /// Connects a TCP client with retries and reconnects it after a lost link, running every peer
    /// event, handler and awaited answer on the engine's frame loop. Connect and Dispose bump a
    /// generation counter, so an older connect loop stops at its next check and its socket is
    /// dropped. Each connect attempt is bounded by timeoutMs and retried retryInterval seconds
    /// apart, up to retryCount more times. Once connected, the peer's background thread reads
    /// frames and posts each message to the frame loop. There, an answer to a pending
    /// RequestAndReceive serial of the awaited type goes to its callback, and any other message
    /// goes to the handler registered for its type. A close that is not graceful, of the current
    /// peer while not disposed, starts a reconnect loop. Events are dropped after Dispose or once
    /// the engine loop has been reset, and IsRetrying reports the retry flag of the event being
    /// handled.
    /// </summary>
    public class Client : IDisposable
    {
        private readonly string m_name;
        private readonly int m_sendBufferSize;
        private readonly int m_receiveBufferSize;
        private readonly int m_timeoutMs;
        private readonly Action<PeerEventType, IPeer> m_onPeerEvent;
        private readonly Dictionary<Type, Action<IMessage>> m_handlers = new Dictionary<Type, Action<IMessage>>();
        private string m_host;
        private int m_port;
        private int m_retryCount;
        private float m_retryInterval;
        private int m_generation;
        private int m_engineRun;
        private Peer m_peer;
        private volatile bool m_retrying;
        private volatile bool m_disposed;

        // timeoutMs bounds one connect attempt.
        public Client(string name, int sendBufferSize, int receiveBufferSize, int timeoutMs, Action<PeerEventType, IPeer> onPeerEvent)
        {
            m_name = name;
            m_sendBufferSize = sendBufferSize;
            m_receiveBufferSize = receiveBufferSize;
            m_timeoutMs = timeoutMs;
            m_onPeerEvent = onPeerEvent;
        }

        // Messages that are no awaited answer go to the handler of their type.
        public void AddHandler<T>(Action<T> handler) where T : IMessage
        {
            m_handlers[typeof(T)] = message => handler((T)message);
        }

        // While an event is handled: whether the client goes on trying after it.
        public bool IsRetrying()
        {
            return m_retrying;
        }

        // One attempt and up to retryCount more, retryInterval seconds apart.
        public void Connect(string host, int port, int retryCount, float retryInterval)
        {
            m_host = host;
            m_port = port;
            m_engineRun = EngineLoop.Generation;
            m_retryCount = retryCount;
            m_retryInterval = retryInterval;
            Peer old = m_peer;
            int generation = Interlocked.Increment(ref m_generation);
            if (old != null)
            {
                old.Close(true);
            }
            Task.Run(() => ConnectLoop(generation, false));
        }

        public void Dispose()
        {
            m_disposed = true;
            Interlocked.Increment(ref m_generation);
            if (m_peer != null)
            {
                m_peer.Close(true);
            }
        }

        private async Task ConnectLoop(int generation, bool reconnect)
        {
            for (int attempt = 0; ; attempt++)
            {
                if (generation != m_generation)
                {
                    return;
                }
                if (attempt > 0 || reconnect)
                {
                    Raise(PeerEventType.ConnectProcessing, null, true);
                }
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true, SendBufferSize = m_sendBufferSize, ReceiveBufferSize = m_receiveBufferSize };
                try
                {
                    using (var cancel = new CancellationTokenSource(m_timeoutMs))
                    {
                        await socket.ConnectAsync(m_host, m_port, cancel.Token);
                    }
                }
                catch (Exception e) when (e is SocketException || e is OperationCanceledException)
                {
                    socket.Dispose();
                    bool more = attempt < m_retryCount && generation == m_generation;
                    Debug.LogWarning(m_name + ": connect to " + m_host + ":" + m_port + " failed: " + e.Message);
                    if (!reconnect)
                    {
                        Raise(PeerEventType.ConnectFailed, null, more);
                    }
                    else if (!more)
                    {
                        Raise(PeerEventType.ReconnectFailed, null, false);
                    }
                    if (!more)
                    {
                        return;
                    }
                    await Task.Delay(TimeSpan.FromSeconds(m_retryInterval));
                    continue;
                }
                if (generation != m_generation)
                {
                    socket.Dispose();
                    return;
                }
                var peer = new Peer(this, socket);
                m_peer = peer;
                if (reconnect)
                {
                    Raise(PeerEventType.ReconnectSucceed, peer, false);
                }
                Raise(PeerEventType.Connected, peer, false);
                peer.Start();
                return;
            }
        }

        private void OnClosed(Peer peer, bool graceful)
        {
            bool reconnect = !graceful && !m_disposed && peer == m_peer;
            if (peer == m_peer)
            {
                m_peer = null;
            }
            Raise(PeerEventType.Close, peer, reconnect);
            if (reconnect)
            {
                int generation = m_generation;
                Task.Run(() => ConnectLoop(generation, true));
            }
        }

        private void Raise(PeerEventType type, IPeer peer, bool retrying)
        {
            // A connection begun before the player ended (EngineLoop.Reset) reports to no later game.
            if (m_disposed || m_engineRun != EngineLoop.Generation)
            {
                return;
            }
            EngineLoop.Post(() =>
            {
                m_retrying = retrying;
                m_onPeerEvent(type, peer);
            });
        }

        private void Dispatch(Peer peer, IMessage message, uint serial)
        {
            if (m_disposed || m_engineRun != EngineLoop.Generation)
            {
                return;
            }
            if (serial != 0 && peer.TakePending(serial, message))
            {
                return;
            }
            Action<IMessage> handler;
            if (m_handlers.TryGetValue(message.GetType(), out handler))
            {
                handler(message);
            }
            else
            {
                Debug.LogWarning(m_name + ": no handler for " + message.GetType().Name);
            }
        }

        private sealed class Peer : IPeer
        {
            private sealed class Pending
            {
                public Type AckType;
                public Action<IMessage> OnAck;
                public Action OnTimeout;
            }

            private readonly Client m_client;
            private readonly Socket m_socket;
            private readonly NetworkStream m_stream;
            private readonly object m_sendLock = new object();
            private readonly ConcurrentDictionary<uint, Pending> m_pending = new ConcurrentDictionary<uint, Pending>();
            private int m_serial;
            private int m_closed;

            public Peer(Client client, Socket socket)
            {
                m_client = client;
                m_socket = socket;
                m_stream = new NetworkStream(socket, true);
            }

            public void Start()
            {
                new Thread(Receive) { IsBackground = true, Name = m_client.m_name }.Start();
            }

            public bool Request<M>(M message) where M : IMessage
            {
                return Send(message, 0);
            }

            public bool Notify<M>(M message) where M : IMessage
            {
                return Send(message, 0);
            }

            public bool RequestAndReceive<TReq, TAck>(TReq request, Action<TAck> onAck, float timeout, Action onTimeout = null) where TReq : IMessage where TAck : IMessage
            {
                uint serial = (uint)Interlocked.Increment(ref m_serial);
                m_pending[serial] = new Pending { AckType = typeof(TAck), OnAck = ack => onAck((TAck)ack), OnTimeout = onTimeout };
                if (!Send(request, serial))
                {
                    m_pending.TryRemove(serial, out _);
                    return false;
                }
                Task.Delay(TimeSpan.FromSeconds(timeout)).ContinueWith(_ =>
                {
                    Pending pending;
                    if (m_pending.TryRemove(serial, out pending) && pending.OnTimeout != null)
                    {
                        EngineLoop.Post(pending.OnTimeout);
                    }
                });
                return true;
            }

            public void CancelCallback()
            {
                m_pending.Clear();
            }

            public void Close(bool graceful)
            {
                if (Interlocked.Exchange(ref m_closed, 1) == 1)
                {
                    return;
                }
                m_pending.Clear();
                try
                {
                    m_socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                }
                m_stream.Dispose();
                m_client.OnClosed(this, graceful);
            }

            // On the frame loop: the awaited answer of this serial, if it is still awaited and of the awaited type.
            public bool TakePending(uint serial, IMessage message)
            {
                Pending pending;
                if (!m_pending.TryGetValue(serial, out pending) || pending.AckType != message.GetType() || !m_pending.TryRemove(serial, out pending))
                {
                    return false;
                }
                pending.OnAck(message);
                return true;
            }

            private bool Send(IMessage message, uint serial)
            {
                if (m_closed == 1)
                {
                    return false;
                }
                try
                {
                    lock (m_sendLock)
                    {
                        Frame.Write(m_stream, SharpServerConfig.MessageTable.GetId(message.GetType()), serial, message.ToByteArray());
                    }
                    return true;
                }
                catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is SocketException)
                {
                    return false;
                }
            }

            private void Receive()
            {
                try
                {
                    int id;
                    uint serial;
                    byte[] payload;
                    while (Frame.Read(m_stream, out id, out serial, out payload))
                    {
                        IMessage message;
                        if (!SharpServerConfig.MessageTable.TryParse(id, payload, out message))
                        {
                            Debug.LogWarning(m_client.m_name + ": dropped a frame with message id " + id);
                            continue;
                        }
                        uint answerTo = serial;
                        EngineLoop.Post(() => m_client.Dispatch(this, message, answerTo));
                    }
                }
                catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is SocketException || e is System.IO.InvalidDataException)
                {
                }
                // The link ended without Close: the other side went away.
                Close(false);
            }
        }
    }
}
