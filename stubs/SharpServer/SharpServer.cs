// Stand-in for the SharpServer network library: a TCP client whose peer events, handlers and acks run on the engine's frame loop.
using System;
using System.Buffers.Binary;
using System.IO;
using Google.Protobuf;

namespace SharpServer
{
    // The game's three handlers use three vocabularies for the same events; names of one event share a value.
    public enum PeerEventType
    {
        Connected = 0, ConnectSucceed = 0,
        ConnectFailed = 1, Error = 1,
        Close = 2, Disconnected = 2, Unconnected = 2,
        ConnectProcessing = 3, Reconnecting = 3,
        ReconnectSucceed = 4, Reconnected = 4,
        ReconnectFailed = 5, Finalized = 5,
    }

    // Message type <-> id; the game hands in Protocols.MessageTable.
    public interface IMessageTable
    {
        int GetId(Type type);
        bool TryParse(int id, byte[] data, out IMessage message);
    }

    public static class SharpServerConfig
    {
        public static IMessageTable MessageTable { get; set; }
    }

    public interface IPeer
    {
        bool Request<M>(M message) where M : IMessage;
        bool Notify<M>(M message) where M : IMessage;
        bool RequestAndReceive<TReq, TAck>(TReq request, Action<TAck> onAck, float timeout, Action onTimeout = null) where TReq : IMessage where TAck : IMessage;
        void CancelCallback();
        // graceful: closed on purpose, no reconnect; otherwise the client reconnects.
        void Close(bool graceful);
    }

    // A frame: uint32 length of the rest, int32 message id, uint32 serial (0, or the request's serial in its answer), payload.
    public static class Frame
    {
        public static void Write(Stream stream, int id, uint serial, byte[] payload)
        {
            var frame = new byte[12 + payload.Length];
            BinaryPrimitives.WriteUInt32BigEndian(frame, (uint)(8 + payload.Length));
            BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), id);
            BinaryPrimitives.WriteUInt32BigEndian(frame.AsSpan(8), serial);
            payload.CopyTo(frame, 12);
            stream.Write(frame, 0, frame.Length);
        }

        // False at the end of the stream.
        public static bool Read(Stream stream, out int id, out uint serial, out byte[] payload)
        {
            id = 0;
            serial = 0;
            payload = null;
            var header = new byte[12];
            if (!ReadFully(stream, header, 12))
            {
                return false;
            }
            uint length = BinaryPrimitives.ReadUInt32BigEndian(header);
            if (length < 8 || length > 64 * 1024 * 1024)
            {
                throw new InvalidDataException("Bad frame length " + length);
            }
            id = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(4));
            serial = BinaryPrimitives.ReadUInt32BigEndian(header.AsSpan(8));
            payload = new byte[length - 8];
            return ReadFully(stream, payload, payload.Length);
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }
    }
}
