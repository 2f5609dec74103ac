using System.Threading;
using Xunit;

namespace selbevex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsPacksGridAndStartsWorkers()
        {
            Game1 game = GameHost.Game;
            Assert.True(GameHost.Get<bool>("AllLoaded"));
            Assert.Equal("Starter", GameHost.Get<string[,]>("packnames")[0, 0]);
            Assert.NotNull(Game1.MasterSong.Block[255, 9]);
            Assert.True(Game1.playThread.IsAlive);
            Assert.True(Game1.auditionall.IsAlive);
            Assert.Equal(1, Game1.padselected);
        }
    }
}
