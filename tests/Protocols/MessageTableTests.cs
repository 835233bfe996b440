/*
 * Checks MessageTable, which gives each protobuf message type an int id and parses bytes back into
 * the right type by that id. A round trip is GetId plus ToByteArray on one side and TryParse on
 * the other; ids the table lacks are refused without throwing.
 */
using Google.Protobuf;
using Protocols;
using Xunit;

namespace Tests
{
    public class MessageTableTests
    {
        [Fact]
        public void MessageWithRepeatedAndNestedFieldsGoesThroughTheTableById()
        {
            var sent = new NtfBattleLoad { battlesvr_ip = "127.0.0.1", battlesvr_port = 20020, battle_id = 7, gameSubMode = GameSubMode.Pvp };
            sent.player_list.Add(new PlayerBattleInfo { id = 1, name = "a", aircraft_info = new AircraftInfo { aircraft_id = "TNT0003", level = 2 } });
            // The AI player fills a repeated field while the first player fills a nested message,
            // so both kinds must survive.
            sent.player_list.Add(new PlayerBattleInfo { id = 2, isAI = true, OwnerAIPlanes = { 5, 6 } });
            MessageTable table = MessageTable.Get();

            int id = table.GetId(sent);
            Assert.Equal(id, table.GetId<NtfBattleLoad>());
            Assert.True(table.TryParse(id, sent.ToByteArray(), out IMessage received));

            var load = Assert.IsType<NtfBattleLoad>(received);
            // Protobuf messages compare by value, so every field and list must come back equal.
            Assert.Equal(sent, load);
            Assert.Equal("TNT0003", load.player_list[0].aircraft_info.aircraft_id);
        }

        [Fact]
        public void HandKeptClassesAreInTheTable()
        {
            MessageTable table = MessageTable.Get();
            var ack = new AckPreLogin { error_code = LoginError.Correct, salt = "s", timestamp = 5 };
            Assert.True(table.TryParse(table.GetId(ack), ack.ToByteArray(), out IMessage received));
            Assert.Equal(ack, received);
        }

        [Fact]
        public void AnIdTheTableDoesNotHoldIsRefused()
        {
            MessageTable table = MessageTable.Get();
            byte[] payload = new ReqAckHeartBeat { ctime = 1 }.ToByteArray();

            foreach (int id in new[] { 0, -3, table.Count + 1 })
            {
                Assert.False(table.Contains(id));
                Assert.Null(table.GetParser(id));
                // A refused id also leaves the out message null.
                Assert.False(table.TryParse(id, payload, out IMessage message));
                Assert.Null(message);
            }
        }
    }
}
