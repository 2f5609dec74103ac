using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace selbevex.Tests
{
    public class PlayTests
    {
        static void Place(int block, int channel, int loop, int slice)
        {
            Game1.MasterSong.Block[block, channel].packNumber = 0;
            Game1.MasterSong.Block[block, channel].loopNumber = loop;
            Game1.MasterSong.Block[block, channel].sliceNumber = slice;
        }

        static Cue Playing(int channel)
        {
            return GameHost.Get<Cue[]>("currentlyPlaying")[channel];
        }

        /// <summary>
        /// Job 17: the placed cues play in block order, one block per Interval at the song's tempo,
        /// and playback stops at the end, or starts again from block 0 when the song loops.
        /// </summary>
        [Fact]
        public void PlaybackPlaysPlacedCuesInOrderThenStopsOrLoops()
        {
            GameHost.ToEditor();
            bool looping = GameHost.Get<bool>("loopsong");
            Cue before = Playing(0);
            try
            {
                GameHost.Run(g =>
                {
                    GameHost.Call("clearSong");
                    Place(0, 0, 3, 1);
                    Place(1, 0, 4, 2);
                    Game1.MasterSong.BPM = 160;
                    Game1.MasterSong.SetBPM();
                    GameHost.Set("loopsong", false);
                    GameHost.Call("PlaySong", 0);
                });
                List<string> heard = new List<string>();
                System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
                long secondCueAt = 0;
                GameHost.WaitFor(() =>
                {
                    Cue cue = Playing(0);
                    if (cue != null && cue != before)
                    {
                        before = cue;
                        heard.Add(cue.Name);
                        if (heard.Count == 2) secondCueAt = clock.ElapsedMilliseconds;
                    }
                    return !GameHost.Get<bool>("playMode");
                }, 30);
                Assert.Equal(new[] { "breaks_Starter_03-01", "breaks_Starter_04-02" }, heard);
                Assert.Equal(98f / 160f * 2446f, Game1.MasterSong.Interval, 1);
                Assert.InRange(clock.ElapsedMilliseconds - secondCueAt, Game1.MasterSong.Interval * 0.5, Game1.MasterSong.Interval * 2.5);

                GameHost.Run(g => { GameHost.Set("loopsong", true); GameHost.Call("PlaySong", 0); });
                GameHost.WaitFor(() => GameHost.Get<int>("newsystemCurrentPos") == 1, 20);
                GameHost.WaitFor(() => GameHost.Get<int>("newsystemCurrentPos") == 0, 20);
                Assert.True(GameHost.Get<bool>("playMode"));
            }
            finally
            {
                GameHost.Set("loopsong", looping);
                GameHost.ToEditor();
            }
        }

        /// <summary>
        /// Job 17's refusals: an empty song does not play, and play does not start past the song's
        /// end.
        /// </summary>
        [Fact]
        public void PlaybackRefusesEmptySongAndPositionPastTheEnd()
        {
            GameHost.ToEditor();
            Cue before = Playing(0);
            GameHost.Run(g => { GameHost.Call("clearSong"); GameHost.Call("PlaySong", 0); });
            GameHost.WaitFor(() => !GameHost.Get<bool>("playMode") && !GameHost.Get<bool>("inPlayCore"), 10);
            Assert.Same(before, Playing(0));

            bool playing = GameHost.Run(g =>
            {
                Place(0, 2, 1, 1);
                GameHost.Set("cursX", 3);
                GameHost.Call("PlaySong", 0);
                return GameHost.Get<bool>("playMode");
            });
            Assert.False(playing);
            GameHost.ToEditor();
        }

        /// <summary>
        /// Job 18: releasing Back while playing opens the visualiser, which draws through the
        /// effect; Back returns to the editor still playing, and Start in the visualiser stops.
        /// </summary>
        [Fact]
        public void VisualiserOpensWhilePlayingAndStartStops()
        {
            GameHost.ToEditor();
            try
            {
                GameHost.Run(g =>
                {
                    GameHost.Call("clearSong");
                    for (int b = 0; b < 8; b++) Place(b, 0, b, 1);
                    GameHost.Call("PlaySong", 0);
                });
                GameHost.WaitFor(() => GameHost.Get<bool>("inPlayCore"), 10);
                Pad.Tap(Pad.Back);
                Assert.Equal(99, Game1.currentmode);
                GameHost.Frames(10);
                Pad.Tap(Pad.Back);
                Assert.Equal(1, Game1.currentmode);
                Assert.True(GameHost.Get<bool>("playMode"));

                Pad.Tap(Pad.Back);
                Assert.Equal(99, Game1.currentmode);
                Pad.Tap(Pad.Start);
                Assert.Equal(1, Game1.currentmode);
                Assert.False(GameHost.Get<bool>("playMode"));
            }
            finally
            {
                GameHost.ToEditor();
            }
        }

        /// <summary>
        /// Job 21: a slice auditions at once with the pack's slice remap, and the whole loop plays
        /// its four slices in turn on the audition thread.
        /// </summary>
        [Fact]
        public void AuditionPlaysOneSliceOrTheWholeLoop()
        {
            GameHost.ToEditor();
            // A placed loop makes the grid load its pack's waveform strip, which also reads the
            // pack's loop names and slice modes.
            GameHost.Run(g => { GameHost.Call("clearSong"); Place(0, 0, 2, 1); });
            GameHost.WaitFor(() => GameHost.Get<bool[,]>("WavLoaded")[0, 0], 20);
            string single = GameHost.Run(g =>
            {
                // Loop 2 of the breaks pack is "Beat 3|1": mode 1 plays slice 3 as slice 1.
                GameHost.Call("AuditionInstantAny", 0, 0, 2, 3);
                return GameHost.Get<Cue>("currentlyPlayingAudition").Name;
            });
            Assert.Equal("breaks_Starter_02-01", single);

            List<string> heard = new List<string>();
            GameHost.Run(g => { Game1.MasterSong.BPM = 160; Game1.MasterSong.SetBPM(); GameHost.Call("AuditionInstantAny", 0, 1, 4, 0); });
            GameHost.WaitFor(() =>
            {
                Cue cue = GameHost.Get<Cue>("currentlyPlayingAudition");
                if (cue != null && cue.Name.StartsWith("lead") && (heard.Count == 0 || heard[heard.Count - 1] != cue.Name)) heard.Add(cue.Name);
                return heard.Count == 4;
            }, 30);
            Assert.Equal(new[] { "lead_Starter_04-01", "lead_Starter_04-02", "lead_Starter_04-03", "lead_Starter_04-04" }, heard);
            GameHost.ToEditor();
        }

        /// <summary>
        /// Job 12: Set BPM in Song Control moves the tempo by one with Left and Right, kept within
        /// 65 to 160, and the block interval follows.
        /// </summary>
        [Fact]
        public void TempoStepsWithLeftRightAndStaysIn65To160()
        {
            GameHost.ToEditor();
            GameHost.Run(g =>
            {
                GameHost.Call("ShowMenu", 20);
                int[] clauses = GameHost.Get<int[]>("menuArrowClause");
                GameHost.Set("currentMenuPos", System.Array.IndexOf(clauses, 1));
                Game1.MasterSong.BPM = 159;
                Game1.MasterSong.SetBPM();
            });
            Pad.Tap(Pad.Right);
            Assert.Equal(160, Game1.MasterSong.BPM);
            Pad.Tap(Pad.Right);
            Assert.Equal(160, Game1.MasterSong.BPM);
            Assert.Equal(98f / 160f * 2446f, Game1.MasterSong.Interval, 1);

            GameHost.Run(g => { Game1.MasterSong.BPM = 66; Game1.MasterSong.SetBPM(); });
            Pad.Tap(Pad.Left);
            Pad.Tap(Pad.Left);
            Assert.Equal(65, Game1.MasterSong.BPM);
            GameHost.ToEditor();
        }

        /// <summary>
        /// Job 19: in performance mode play wraps inside the window the turntable set, here four
        /// blocks from block 2, and each block of the window is played once, in order. At 157 BPM,
        /// a tempo not on the first-play list, the first block is heard too.
        /// </summary>
        [Fact]
        public void PerformanceModePlaysTheWindowInOrder()
        {
            GameHost.ToEditor();
            Cue before = Playing(0);
            try
            {
                GameHost.Run(g =>
                {
                    GameHost.Call("clearSong");
                    for (int b = 0; b < 8; b++) Place(b, 0, b, 1);
                    Game1.MasterSong.BPM = 157;
                    Game1.MasterSong.SetBPM();
                    GameHost.Set("REQperfDistance", 4);
                    GameHost.Set("REQperfPosition", 2);
                    GameHost.Set("perfMode", true);
                    GameHost.Call("PlaySong", 0);
                });
                List<string> heard = new List<string>();
                GameHost.WaitFor(() =>
                {
                    Cue cue = Playing(0);
                    if (cue != null && cue != before)
                    {
                        before = cue;
                        heard.Add(cue.Name);
                    }
                    return heard.Count == 3;
                }, 30);
                Assert.Equal(new[] { "breaks_Starter_02-01", "breaks_Starter_03-01", "breaks_Starter_04-01" }, heard);
            }
            finally
            {
                GameHost.Set("perfMode", false);
                GameHost.Set("REQperfDistance", 2);
                GameHost.Set("REQperfPosition", 0);
                GameHost.Set("perfDistance", 2);
                GameHost.Set("perfPosition", 0);
                GameHost.ToEditor();
            }
        }
    }
}
