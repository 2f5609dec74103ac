using System.Collections;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using MNCExtend;
using Xunit;

namespace selbevex.Tests
{
    public class UiTests
    {
        static IList AlertQueue()
        {
            return (IList)typeof(Messaging).GetField("messageList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Job 49 and the drawing library: an alert sent through EZSetAlert is queued only once
        /// popups are allowed, a repeat of the one showing is dropped, it slides in and is drawn
        /// by ExtendedSpriteBatch where the program places it (background pieces and headline),
        /// then expires.
        /// </summary>
        [Fact]
        public void AlertIsQueuedDrawnWhereThePlacesItAndExpires()
        {
            GameHost.ToEditor();
            bool quiet = Game1.avoidpopups;
            try
            {
                int queued = GameHost.Run(g =>
                {
                    AlertQueue().Clear();
                    Game1.avoidpopups = true;
                    Game1.EZSetAlert("Hidden", "while popups are off", AlertTypes.disk);
                    Game1.avoidpopups = false;
                    Game1.EZSetAlert("Saved", "to the disk", AlertTypes.disk);
                    Game1.EZSetAlert("Saved", "to the disk", AlertTypes.disk);
                    return AlertQueue().Count;
                });
                Assert.Equal(1, queued);
                MessageObject alert = (MessageObject)AlertQueue()[0];
                GameHost.WaitFor(() => alert.AlertCurrentY == alert.AlertTargetY, 30);

                Color[] pixels = GameHost.Run(g =>
                {
                    GraphicsDevice device = g.GraphicsDevice;
                    RenderTargetBinding[] before = device.GetRenderTargets();
                    RenderTarget2D target = new RenderTarget2D(device, 1360, 768);
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    Messaging.Draw(GameHost.Get<ExtendedSpriteBatch>("spriteBatch"), GameHost.Get<SpriteFont>("largeText"), GameHost.Get<SpriteFont>("smallerText"));
                    device.SetRenderTargets(before);
                    Color[] data = new Color[1360 * 768];
                    target.GetData(data);
                    target.Dispose();
                    return data;
                });
                Color center = Pixel(AlertComponents.AlertBGCenter, 0, 0);
                Assert.Equal(center, pixels[(alert.AlertY + 5) * 1360 + alert.AlertX + 110]);
                int rightX = alert.AlertX + 100 + ((alert.TextWidth + 180) / 5 + 1) * 5 + 5;
                Assert.Equal(Pixel(AlertComponents.AlertBGRight, 0, 0), pixels[(alert.AlertY + 5) * 1360 + rightX + 2]);
                Assert.Equal(Color.Black, pixels[(alert.AlertY + 5) * 1360 + rightX + AlertComponents.AlertBGRight.Width + 5]);
                int bright = 0;
                for (int y = alert.AlertY + 36; y < alert.AlertY + 36 + 20; y++)
                    for (int x = alert.AlertX + 173; x < alert.AlertX + alert.TotalWidth - 20; x++)
                        if (pixels[y * 1360 + x].R > center.R + 60) bright++;
                Assert.True(bright > 20, "headline pixels: " + bright);

                GameHost.WaitFor(() => AlertQueue().Count == 0, 60);
            }
            finally
            {
                Game1.avoidpopups = quiet;
            }
        }

        static Color Pixel(Texture2D texture, int x, int y)
        {
            Color[] one = new Color[1];
            GameHost.Run(g => texture.GetData(0, new Rectangle(x, y, 1, 1), one, 0, 1));
            return one[0];
        }

        /// <summary>
        /// Job 37: in the song name dialog the pad's on-screen keyboard types letters into the text,
        /// and the dialog's Save button hands that text to the save.
        /// </summary>
        [Fact]
        public void OnScreenKeyboardTypesIntoDialogAndSaveSubmitsIt()
        {
            GameHost.ToEditor();
            GameHost.Run(g =>
            {
                GameHost.Call("ShowMenu", 6);
                GameHost.Call("ShowSongNameEditor", 0);
                GameHost.Set("textEntry", "");
                GameHost.Set("textEntryPos", 0);
                GameHost.Set("kb_Xpos", 0);
            });
            Assert.Equal(10, Game1.currentmode);
            for (int i = 0; i < 4; i++) Pad.Tap(Pad.Up);
            Pad.Tap(Pad.A);
            Pad.Tap(Pad.Right);
            Pad.Tap(Pad.A);
            GameHost.Frames(2);
            // The keys as the keyboard is drawn: first row, first two columns.
            string[,] keys = GameHost.Get<string[,]>("kb_buttons");
            string typed = keys[0, 0] + keys[1, 0];
            Assert.Equal(typed, GameHost.Get<string>("textEntry"));
            Game1.saveDevice.Delete("SelbeVex", typed + ".EZ5");
            for (int i = 0; i < 4; i++) Pad.Tap(Pad.Down);
            Pad.Tap(Pad.A);
            GameHost.WaitFor(() => Game1.saveDevice.FileExists("SelbeVex", typed + ".EZ5"), 20);
            Assert.Equal(typed, Game1.MasterSong.Name);
            GameHost.ToEditor();
        }

        /// <summary>
        /// Job 38: a quick-help pop-up's "don't show again" saves the flag and goes on to the menu;
        /// the next time the help is skipped.
        /// </summary>
        [Fact]
        public void HelpPopupDontShowAgainIsSavedAndSkipsItNextTime()
        {
            GameHost.ToEditor();
            GameHost.Run(g =>
            {
                GameHost.Get<bool[]>("contextmenu_popup_have_seen_this_session")[2] = false;
                Game1.contextmenu_popup_dont_show[2] = false;
                GameHost.Call("InsertMenuIncTuts", 0);
            });
            Assert.Equal("Insert Quick help", GameHost.Get<string>("menutitle"));
            Pad.Tap(Pad.Down);
            Pad.Tap(Pad.Down);
            Pad.Tap(Pad.A);
            Assert.True(Game1.contextmenu_popup_dont_show[2]);
            Assert.Equal(7, GameHost.Get<short>("NMScurrentmenu"));
            string[] settings = File.ReadAllLines(Path.Combine(GameHost.SaveRoot, "SelbeVex", Game1.settingsfilename));
            Assert.Equal("True", settings[settings.Length - 50 + 2]);

            GameHost.ToEditor();
            GameHost.Run(g =>
            {
                GameHost.Get<bool[]>("contextmenu_popup_have_seen_this_session")[2] = false;
                GameHost.Call("InsertMenuIncTuts", 0);
            });
            Assert.Equal(7, GameHost.Get<short>("NMScurrentmenu"));
            Assert.Equal(3, Game1.currentmode);
            GameHost.ToEditor();
        }

        /// <summary>
        /// Job 39: the credits screen loads its mask and music, scrolls, and Back leaves it.
        /// </summary>
        [Fact]
        public void CreditsScrollWithMusicAndBackLeaves()
        {
            GameHost.ToEditor();
            GameHost.Run(g => GameHost.Call("CreditsControl", 0));
            Assert.Equal(100, Game1.currentmode);
            GameHost.WaitFor(() => GameHost.Get<int>("CreditsModePosition") < -10, 30);
            Assert.True(GameHost.Get<bool>("creditsGFXLoaded"));
            Assert.NotNull(GameHost.Get<Song>("creditsmusic"));
            Pad.Tap(Pad.Back);
            Assert.Equal(1, Game1.currentmode);
            Assert.False(GameHost.Get<bool>("creditsmode"));
        }

        /// <summary>
        /// Job 50: the editor's status bar names the loop and slice under the cursor, and while
        /// playing the time read-out shows the position and the song's length.
        /// </summary>
        [Fact]
        public void EditorReadoutsShowLoopSliceAndPlayTime()
        {
            GameHost.ToEditor();
            try
            {
                GameHost.Run(g =>
                {
                    GameHost.Call("clearSong");
                    for (int b = 0; b < 4; b++)
                    {
                        Game1.MasterSong.Block[b, 3].packNumber = 0;
                        Game1.MasterSong.Block[b, 3].loopNumber = 1;
                        Game1.MasterSong.Block[b, 3].sliceNumber = b + 1;
                    }
                    Game1.MasterSong.BPM = 98;
                    Game1.MasterSong.SetBPM();
                    GameHost.Set("cursY", 3);
                    GameHost.Set("cursX", 2);
                });
                // The read-outs are worked out as the screen is drawn.
                GameHost.WaitFor(() => GameHost.Get<string>("statusbar") == "Lead 2 - Slice: 3   ", 10);

                GameHost.Run(g => { GameHost.Set("cursX", 0); GameHost.Call("PlaySong", 0); });
                GameHost.WaitFor(() => GameHost.Get<int>("newsystemCurrentPos") >= 1, 20);
                GameHost.WaitFor(() => System.Text.RegularExpressions.Regex.IsMatch(GameHost.Get<string>("timeText"), @"^00:0[1-9] - 00:10$"), 10);
            }
            finally
            {
                GameHost.ToEditor();
            }
        }
    }
}
