/*
 * Checks start-up state and pad selection in the running game, using GameHost and simulated pads.
 * The second test plugs in a pad, selects it with Back, unplugs it, waits for the fallback and
 * checks the alert headlines in Messaging's private queue.
 */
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

        /// <summary>
        /// Job 3: with two pads connected the player chooses one with Back; when the chosen pad is
        /// unplugged the program returns to the start screen and takes the single pad left.
        /// </summary>
        [Fact]
        public void BackChoosesAPadAndUnpluggingItFallsBackToTheOneLeft()
        {
            GameHost.ToEditor();
            // The popup flag is saved here and restored in finally. Popups are switched on below
            // so the disconnect alerts get queued.
            bool quiet = Game1.avoidpopups;
            System.IntPtr second = Pad.Plug(out int index);
            try
            {
                GameHost.Run(g => { Game1.padselected = 0; Game1.avoidpopups = false; });
                GameHost.Frames(5);
                Assert.Equal(0, Game1.padselected);
                Pad.SetOn(second, Pad.Back, true);
                GameHost.WaitFor(() => Game1.padselected == 2, 10);
                Pad.SetOn(second, Pad.Back, false);
                GameHost.Frames(3);

                // The index returned by Plug identifies which simulated pad to remove.
                Pad.Unplug(index);
                GameHost.WaitFor(() => Game1.padselected == 1, 10);
                Assert.Contains("Pad Disconnected", Alerts());
                Assert.Contains("Single Pad Found", Alerts());
            }
            finally
            {
                Game1.avoidpopups = quiet;
            }
        }

        static string[] Alerts()
        {
            // messageList is a private static field, so it is reached by reflection with a null
            // instance.
            System.Collections.IList queue = (System.Collections.IList)typeof(Messaging).GetField("messageList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // The headlines are copied into an array through GameHost.Run.
            return GameHost.Run(g => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<MessageObject>(queue), m => m.headline)));
        }
    }
}
