using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Protocols
{
    /// <summary>
    /// The message-id table of the protocol: GameMain hands it to SharpServerConfig.MessageTable, and
    /// the network client and the stand-in game server both use it to put a message id beside each
    /// payload and to read a payload back by its id. Every message of the protocol files has an id
    /// from 1 to Count, given in the ordinal order of the messages' full names, so both sides that
    /// are built from the same .proto files agree on it. 0 is never an id.
    /// </summary>
    public sealed class MessageTable : SharpServer.IMessageTable
    {
        static readonly MessageTable instance = new MessageTable(new[]
        {
            ProtoShareReflection.Descriptor,
            ProtoPreGameReflection.Descriptor,
            ProtoWorldReflection.Descriptor,
            ProtoTeamReflection.Descriptor,
            ProtoBattleReflection.Descriptor,
            ProtoCampaignReflection.Descriptor,
            ProtoPostReflection.Descriptor,
        });

        readonly MessageDescriptor[] byId;
        readonly Dictionary<Type, int> idByType = new Dictionary<Type, int>();

        /// <summary>The table of every message in the protocol files.</summary>
        public static MessageTable Get()
        {
            return instance;
        }

        /// <summary>A table of the messages (with a C# class) of the given files.</summary>
        public MessageTable(IEnumerable<FileDescriptor> files)
        {
            var messages = files.SelectMany(f => f.MessageTypes)
                .Where(m => m.ClrType != null)
                .OrderBy(m => m.FullName, StringComparer.Ordinal)
                .ToList();
            byId = new MessageDescriptor[messages.Count + 1];
            for (int i = 0; i < messages.Count; i++)
            {
                byId[i + 1] = messages[i];
                idByType.Add(messages[i].ClrType, i + 1);
            }
        }

        /// <summary>Number of messages; the ids are 1..Count.</summary>
        public int Count
        {
            get { return byId.Length - 1; }
        }

        /// <summary>Whether <paramref name="id"/> names a message of this table.</summary>
        public bool Contains(int id)
        {
            return id > 0 && id < byId.Length;
        }

        public bool TryGetId(Type type, out int id)
        {
            return idByType.TryGetValue(type, out id);
        }

        /// <summary>The id of a message type; a type outside the table is a programming error and throws.</summary>
        public int GetId(Type type)
        {
            int id;
            if (!TryGetId(type, out id))
                throw new ArgumentException("Not a message of the message table: " + type.FullName, "type");
            return id;
        }

        public int GetId<T>() where T : IMessage
        {
            return GetId(typeof(T));
        }

        public int GetId(IMessage message)
        {
            return GetId(message.GetType());
        }

        /// <summary>The descriptor of the message with this id, or null for an id the table does not hold.</summary>
        public MessageDescriptor GetDescriptor(int id)
        {
            return Contains(id) ? byId[id] : null;
        }

        /// <summary>The parser of the message with this id, or null for an id the table does not hold.</summary>
        public MessageParser GetParser(int id)
        {
            return Contains(id) ? byId[id].Parser : null;
        }

        /// <summary>
        /// Reads a payload that arrived with message id <paramref name="id"/>. Returns false, and no
        /// message, for an id the table does not hold or bytes that are not a valid message: a client
        /// drops such a frame and goes on.
        /// </summary>
        public bool TryParse(int id, byte[] data, int offset, int length, out IMessage message)
        {
            message = null;
            MessageParser parser = GetParser(id);
            if (parser == null || data == null)
                return false;
            try
            {
                message = parser.ParseFrom(data, offset, length);
                return true;
            }
            catch (InvalidProtocolBufferException)
            {
                return false;
            }
        }

        public bool TryParse(int id, byte[] data, out IMessage message)
        {
            return TryParse(id, data, 0, data == null ? 0 : data.Length, out message);
        }
    }
}
