using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ShopTests
    {
        [Fact]
        public void Probe()
        {
            using (var game = new Game())
            {
                Hub.Enter(game, 1000, 100);
            }
        }
    }
}
