/*
 * Runs song playback for the sequencer and sets up the render targets and camera it draws with.
 * PlayCore is a blocking loop that polls the wall clock, works out the current block and the
 * quarter-block automation step, starts one cue per channel on each new block through PlaySound,
 * and sets each playing cue's volume from the block's automation curve via getDB. The loop and the
 * helpers share Game1 fields: the newsystem timers and positions, the currentlyPlaying and
 * previouslyPlaying cue slots, Volume, vib and the render targets. changethegfx reapplies the back
 * buffer width, then rebuilds the targets through SetupRenderTargets and recomputes the view and
 * projection matrices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using EZStorage;
using System.Linq;
using System.Threading;
using selbevex;
using System.Text;

namespace selbevex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Builds three targets sized to the current back buffer, so they must be rebuilt whenever
        /// the back buffer size changes, as changethegfx does.
        /// </summary>
        private void SetupRenderTargets()
        {
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            visBuffer0 = new RenderTarget2D
            (
                GraphicsDevice,
                pp.BackBufferWidth,
                pp.BackBufferHeight,
                false,
                SurfaceFormat.Color,
                pp.DepthStencilFormat,
                pp.MultiSampleCount,
                RenderTargetUsage.PreserveContents
            );
            visBuffer1 = new RenderTarget2D
            (
                GraphicsDevice,
                pp.BackBufferWidth,
                pp.BackBufferHeight,
                false,
                SurfaceFormat.Color,
                pp.DepthStencilFormat,
                pp.MultiSampleCount,
                RenderTargetUsage.PreserveContents
            );
            // seqbuffer uses the short constructor's defaults, unlike the two visBuffers, which
            // keep their contents between uses through PreserveContents.
            seqbuffer = new RenderTarget2D
            (
                GraphicsDevice,
                pp.BackBufferWidth,
                pp.BackBufferHeight
            );
            // Each target is bound in turn and cleared to black, so it starts from a known state.
            GraphicsDevice.SetRenderTarget(visBuffer0);
            GraphicsDevice.Clear(Color.Black);
            GraphicsDevice.SetRenderTarget(visBuffer1);
            GraphicsDevice.Clear(Color.Black);
            GraphicsDevice.SetRenderTarget(seqbuffer);
            GraphicsDevice.Clear(Color.Black);
            // Rebinding null sends later drawing back to the back buffer; without it the next draw
            // would land in seqbuffer.
            GraphicsDevice.SetRenderTarget(null);
        }

        /// <summary>
        /// Encodes with UTF-8, so a non-ASCII character takes more than one byte and the array can
        /// be longer than the string; GetBytes writes no byte-order mark.
        /// </summary>
        public static byte[] StrToByteArray(string str)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(str);
        }

        /// <summary>
        /// Applies rightEdge as the back buffer width, rebuilds every target at the new size, and
        /// leaves colorBuffer bound as the render target when it returns.
        /// </summary>
        public void changethegfx()
        {
            graphics.PreferredBackBufferWidth = rightEdge;
            graphics.ApplyChanges();
            SetupRenderTargets();
            Thread.Sleep(15);
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            colorBuffer = new RenderTarget2D(GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight);
            GraphicsDevice.Clear(Color.Black);
            GraphicsDevice.SetRenderTarget(colorBuffer);
            changeGFXmode = false;
            if (pp.BackBufferWidth == 1280)
            {
                rightEdge = 1280;
            }
            // The eye sits at the screen centre at z = -1 and looks toward +z with Down as up, so
            // x grows to the right and y grows downward; with the orthographic size equal to the
            // buffer, world units map one to one onto pixels, with (0,0) at the top-left.
            Vector3 center = new Vector3(pp.BackBufferWidth / 2, pp.BackBufferHeight / 2, 0f);
            viewMatrix = Matrix.CreateLookAt(Vector3.Forward + center, Vector3.Backward + center, Vector3.Down);
            // Near 0 and far 2 around an eye at z = -1 keep geometry with z between -1 and 1
            // visible, with z = 0 in the middle.
            projectionMatrix = Matrix.CreateOrthographic(pp.BackBufferWidth, pp.BackBufferHeight, 0f, 2f);
        }

        /// <summary>
        /// Blocks the calling thread until playMode becomes false, so it must run off any thread
        /// that has to keep working during playback.
        /// </summary>
        public void PlayCore()
        {
            // inPlayCore stops a second call from starting another loop, but the uberservermode
            // step below still runs on such a call.
            if (!inPlayCore)
            {
                MasterSong.DoSongEnd();
                // An empty song raises an alert and clears playMode without ever setting
                // inPlayCore.
                if (MasterSong.SongLength < 1)
                {
                    EZSetAlert(Translate(16), Translate(17), AlertTypes.exclamation);
                    playMode = false;
                    return;
                }
                inPlayCore = true;
                MasterSong.SetBPM();
                ThreadCurrentThreadSetProcessorAffinity(AFFIN_PLAYCORE);
                // Both positions start at -1 so that block 0 differs from the previous position
                // and is triggered on the first pass.
                newsystemCurrentPos = -1;
                newsystemPreviousPos = -1;
                // Ticks count 100 ns, so Ticks / 1000 is in tenths of a millisecond. The base is
                // moved back by startOffset * 10 of those units, so the timer starts at
                // playmodestartpos * Interval ms. For example, with Interval 500 and start
                // position 4, the base is 20000 units earlier and the timer begins at 2000 ms,
                // which is block 4.
                long startOffset = playmodestartpos * Convert.ToInt32(MasterSong.Interval);
                newsystemBaseTimer = DateTime.UtcNow.Ticks / 1000L - startOffset * 10L;
                // Splits each block into 128 automation vertex slots. With Interval 500 a slot is
                // 3.90625 ms, and a timer of 1250 gives 250 / 3.90625 = slot 64.
                float vertexStep = MasterSong.Interval / 128f;
                int vertexIndex = 0;
                newsystemTimer = (DateTime.UtcNow.Ticks / 1000L - newsystemBaseTimer) / 10L;

                while (playMode)
                {
                    // The loop does not sleep, so every pass re-reads the clock and works in
                    // elapsed milliseconds since the base.
                    newsystemTimer = (DateTime.UtcNow.Ticks / 1000L - newsystemBaseTimer) / 10L;
                    // The 5 ms look-ahead feeds only the automation step below, not block
                    // triggering.
                    newsystemTimerWithLatency = newsystemTimer + 5f;
                    if (newsystemTimer < 0f)
                    {
                        newsystemTimer = 0f;
                    }
                    if (newsystemTimerWithLatency < 0f)
                    {
                        newsystemTimerWithLatency = 0f;
                    }
                    // Subtracting just under 0.5 before Convert.ToInt32 rounds to the floor for
                    // positive values. Timer 1250 with Interval 500 gives 2.000001, so block 2;
                    // exactly 1000 gives 1.500001, which still rounds to 2.
                    newsystemCurrentPos = Convert.ToInt32(newsystemTimer / MasterSong.Interval - 0.499999);
                    if (perfMode)
                    {
                        // Performance mode wraps playback inside a window of perfDistance blocks
                        // starting at perfPosition. With a distance of 4 and a position of 8, raw
                        // block 13 becomes 13 % 4 + 8 = 9. A distance of 0 throws
                        // DivideByZeroException.
                        newsystemCurrentPos = newsystemCurrentPos % perfDistance + perfPosition;
                    }
                    currentlyplayingposition = Math.Abs(Convert.ToInt32(newsystemCurrentPos / MasterSong.Interval));
                    if (currentlyplayingposition < 0)
                    {
                        currentlyplayingposition = 0;
                    }
                    // Uses the raw, unwrapped block, so the automation step stays aligned with
                    // real time in performance mode.
                    newsystemCurrentPosWithLatency = Convert.ToInt32(newsystemTimer / MasterSong.Interval - 0.499999);
                    newsystemAutoPosPrev = newsystemAutoPos;
                    // Gives the quarter of the block, from 0 to 3. With a latency timer of 1255
                    // and Interval 500, 1255 / 125 - 8 - 0.4999 = 1.54, which rounds to quarter 2.
                    // The look-ahead can pass into the next block while the block index does not,
                    // which gives 4; the clamp turns that into 3.
                    newsystemAutoPos = Convert.ToInt32(newsystemTimerWithLatency / (MasterSong.Interval / 4f) - newsystemCurrentPosWithLatency * 4 - 0.499999999);
                    if (newsystemAutoPos > 3)
                    {
                        newsystemAutoPos = 3;
                    }
                    // Slot within the block, used below to index the block's vertex array.
                    vertexIndex = (int)(newsystemTimer % MasterSong.Interval / vertexStep);
                    // vib jumps to 1 on every quarter change and on every new block, then loses
                    // 0.001 per loop pass. Its decay therefore depends on loop speed rather than
                    // time.
                    if (newsystemAutoPos != newsystemAutoPosPrev)
                    {
                        vib = 1f;
                    }
                    // Milliseconds elapsed since the start of the current quarter.
                    newsystemAutoOffset = newsystemTimer - (newsystemCurrentPosWithLatency * 4 + newsystemAutoPos) * (MasterSong.Interval / 4f);
                    // Milliseconds into the current block; in performance mode it is taken modulo
                    // Interval, because the wrapped block no longer matches the raw timer.
                    timer = newsystemTimer - newsystemCurrentPos * MasterSong.Interval;
                    if (perfMode)
                    {
                        timer = newsystemTimer % MasterSong.Interval;
                    }
                    // A block change is acted on once, through ifJmpfwd.
                    // perfmodejustchangedsettings hides a change for a single pass and is then
                    // cleared. Next(10) gives a value from 0 to 9.
                    if (newsystemCurrentPos != newsystemPreviousPos && !perfmodejustchangedsettings)
                    {
                        refreshSeq = true;
                        ifJmpfwd = true;
                        vib = 1f;
                        viscounter = RandomClass.Next(10);
                        viscounter2 = RandomClass.Next(10);
                    }
                    perfmodejustchangedsettings = false;
                    vib -= 0.001f;
                    if (vib < 0f)
                    {
                        vib = 0f;
                    }
                    newsystemPreviousPos = newsystemCurrentPos;
                    playCycle++;

                    if (playMode)
                    {
                        if (ifJmpfwd)
                        {
                            ifJmpfwd = false;
                            // Performance window changes requested through the REQ fields take
                            // effect only at a block boundary; the positions are then recomputed
                            // so the triggering below uses the new window.
                            if (perfMode)
                            {
                                perfDistance = REQperfDistance;
                                perfPosition = REQperfPosition;
                                newsystemCurrentPos = Convert.ToInt32(newsystemTimer / MasterSong.Interval - 0.499999);
                                if (perfMode)
                                {
                                    newsystemCurrentPos = newsystemCurrentPos % perfDistance + perfPosition;
                                }
                                currentlyplayingposition = Math.Abs(Convert.ToInt32(newsystemCurrentPos / MasterSong.Interval));
                                if (currentlyplayingposition < 0)
                                {
                                    currentlyplayingposition = 0;
                                }
                                newsystemCurrentPosWithLatency = Convert.ToInt32(newsystemTimer / MasterSong.Interval - 0.499999);
                                newsystemAutoPosPrev = newsystemAutoPos;
                                newsystemAutoPos = Convert.ToInt32(newsystemTimerWithLatency / (MasterSong.Interval / 4f) - newsystemCurrentPosWithLatency * 4 - 0.499999999);
                                if (newsystemAutoPos != newsystemAutoPosPrev)
                                {
                                    vib = 1f;
                                }
                                newsystemAutoOffset = newsystemTimer - (newsystemCurrentPosWithLatency * 4 + newsystemAutoPos) * (MasterSong.Interval / 4f);
                                timer = newsystemTimer - newsystemCurrentPos * MasterSong.Interval;
                                if (perfMode)
                                {
                                    timer = newsystemTimer % MasterSong.Interval;
                                }
                                newsystemPreviousPos = newsystemCurrentPos;
                            }

                            // The song length is inclusive: block SongLength still plays, and the
                            // next block ends or loops the song.
                            if (newsystemCurrentPos > MasterSong.SongLength)
                            {
                                if (!loopsong)
                                {
                                    // Ending the song stops all ten channels at once, ignoring
                                    // failures from Stop, and restores the cursor and scroll saved
                                    // before play. Setting the position to -1 skips triggering and
                                    // automation for the rest of this pass.
                                    playMode = false;
                                    newsystemCurrentPos = -1;
                                    for (int stopChannel = 0; stopChannel <= 9; stopChannel++)
                                    {
                                        if (currentlyPlaying[stopChannel] != null)
                                        {
                                            try
                                            {
                                                currentlyPlaying[stopChannel].Stop(AudioStopOptions.Immediate);
                                            }
                                            catch { }
                                        }
                                    }
                                    cursX = preplayCursX;
                                    offset = preplayOffsetX;
                                    refreshSeq = true;
                                }
                                else
                                {
                                    // Looping resets the base to now, so the timer and block
                                    // restart from 0, and the view returns to the start.
                                    newsystemBaseTimer = DateTime.UtcNow.Ticks / 1000L;
                                    if (perfMode)
                                    {
                                        double perfOffset = perfPosition * Convert.ToDouble(MasterSong.Interval);
                                        newsystemBaseTimer += Convert.ToInt64(perfOffset);
                                    }
                                    cursX = 0;
                                    offset = 0;
                                    refreshSeq = true;
                                }
                            }
                            else if (cursX > 0 && newsystemCurrentPos > 4)
                            {
                                // Reached only while the song is within its length: after block 4
                                // the cursor column moves left by one on each new block until it
                                // reaches 0.
                                cursX--;
                            }

                            if (newsystemCurrentPos > -1)
                            {
                                string bpmKey = Convert.ToString(MasterSong.BPM) + ",";
                                string firstPlayBpms = "68,69,70,71,72,74,75,76,77,78,79,80,81,82,83,85,86,87,89,90,91,94,95,97,99,100,101,102,103,106,107,109,110,112,113,115,116,118,119,121,124,126,127,129,133,138,140,141,142,143,145,150,151,152,158,160,";
                                // Every list entry is matched between commas, so a BPM of 8
                                // cannot match inside "68,". The flag is cleared at block 0, or
                                // when the BPM is not listed.
                                if (newsystemCurrentPos == 0 || !("," + firstPlayBpms).Contains("," + bpmKey))
                                {
                                    ignoreFirstPlay = false;
                                }
                                for (int channel = 0; channel <= 9; channel++)
                                {
                                    int blockPos = newsystemCurrentPos;
                                    if (blockPos < 0)
                                    {
                                        blockPos = 0;
                                    }
                                    // A block plays only when both its pack and slice are set; an
                                    // empty block leaves the earlier cue running.
                                    if (MasterSong.Block[blockPos, channel].packNumber > -1 && MasterSong.Block[blockPos, channel].sliceNumber > -1)
                                    {
                                        int loopNumber = MasterSong.Block[blockPos, channel].loopNumber;
                                        int sliceNumber = MasterSong.Block[blockPos, channel].sliceNumber;
                                        int sampleType = getCtype(channel);
                                        int packNumber = MasterSong.Block[blockPos, channel].packNumber;
                                        // Each channel keeps two cue slots. The cue from two
                                        // triggers ago is disposed and the last one moves to
                                        // previouslyPlaying, so an outgoing cue can keep sounding
                                        // while the new one starts.
                                        if (previouslyPlaying[channel] != null)
                                        {
                                            previouslyPlaying[channel].Dispose();
                                        }
                                        previouslyPlaying[channel] = currentlyPlaying[channel];
                                        if (!channelMuted[channel] && !ignoreFirstPlay)
                                        {
                                            // MasterSong.Freq is passed as the cue pitch. Volume
                                            // is set to -1 so it differs from the value getDB
                                            // returns when the automation step compares the two.
                                            currentlyPlaying[channel] = PlaySound(sampleType, packNumber, loopNumber, sliceNumber, MasterSong.Freq);
                                            if (currentlyPlaying[channel] != null)
                                            {
                                                Volume[channel] = -1f;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Cleared after every pass, so ignoreFirstPlay can hold back triggering
                        // only on the first pass that reaches it.
                        ignoreFirstPlay = false;

                        // Automation
                        int autoPos = newsystemAutoPos;
                        int songPos = newsystemCurrentPos;
                        if (autoPos > -1 && songPos > -1)
                        {
                            for (int autoChannel = 0; autoChannel < 10; autoChannel++)
                            {
                                if (currentlyPlaying[autoChannel] != null && currentlyPlaying[autoChannel].IsPlaying)
                                {
                                    // The vertex array is built lazily for each block and channel,
                                    // then cached behind VertexValid, and reused until that flag
                                    // is cleared.
                                    if (!MasterSong.Block[songPos, autoChannel].VertexValid)
                                    {
                                        MasterSong.Block[songPos, autoChannel].VertexArray = MasterSong.CalculateVertex(MasterSong, songPos, autoChannel, autolinecolor[currentautoline]);
                                        MasterSong.Block[songPos, autoChannel].VertexValid = true;
                                    }
                                    // Maps a vertex height onto a linear volume: Y = 0 gives 0.85,
                                    // Y = 27 gives 0.35, and Y of 45.9 or more gives 0. Only a
                                    // negative Y below -8.1 can pass 1, which the clamp below
                                    // stops.
                                    float automationVolume = Math.Max(1f - MasterSong.Block[songPos, autoChannel].VertexArray[vertexIndex].Position.Y / 54f - 0.15f, 0f);
                                    if (automationVolume < 0f)
                                    {
                                        automationVolume = 0f;
                                    }
                                    if (automationVolume > 1f)
                                    {
                                        automationVolume = 1f;
                                    }
                                    // Stores the automation level before the crossfade and rotary
                                    // overrides are applied.
                                    CurrentAutomationChannelVolume[autoChannel] = automationVolume;
                                    if (!channelMuted[autoChannel] && currentlyPlaying[autoChannel] != null)
                                    {
                                        float channelVolume = automationVolume;
                                        // Each override scales the level down, and an override of
                                        // 1 silences the channel. For example, 0.85 with xfade 0.5
                                        // and rotary 0 gives 0.425.
                                        channelVolume = channelVolume * (1f - xfadeOverRide[autoChannel]) * (1f - rotaryOverRide[autoChannel]);
                                        if (channelVolume < 0f)
                                        {
                                            channelVolume = 0f;
                                        }
                                        if (channelVolume > 1f)
                                        {
                                            channelVolume = 1f;
                                        }
                                        if (channelVolume < 0f || channelVolume > 1f)
                                        {
                                            CurrentAutomationChannelVolume[autoChannel] = channelVolume;
                                        }
                                        if (currentlyPlaying[autoChannel].IsPlaying)
                                        {
                                            // With vlramp 1 and a level of 1, getDB(6) is about
                                            // 52.69, so the cue volume is 52.69 - 42 + 0 = 10.69.
                                            // Failures from SetVariable are ignored.
                                            float dbVolume = getDB(channelVolume * 6f);
                                            if (dbVolume != Volume[autoChannel])
                                            {
                                                try
                                                {
                                                    float cueVolume = (dbVolume * vlramp - 42f) + (vlramp * 5f - 5f);
                                                    currentlyPlaying[autoChannel].SetVariable(cVOLUME, cueVolume);
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                inPlayCore = false;
            }
            // Runs after the play loop ends, and also when a second call skipped the loop.
            if (uberservermode)
            {
                networkclass.ActualCreateSession("XL", 3);
            }
        }

        /// <summary>
        /// Returns 6 + 3 * 20 * log10(Linear): 1 gives 6 and 10 gives 66. A value of 0 gives
        /// negative infinity, and a negative value gives NaN.
        /// </summary>
        private float getDB(float Linear)
        {
            return 6f + Convert.ToSingle(Math.Log(Linear) * 20d / Math.Log(10d)) * 3f;
        }

        private static string BlocksToTime(int blocks)
        {
            // The arithmetic is integer, so partial seconds are dropped. With Interval 500, 250
            // blocks make 125 s, shown as "2m 05s"; a very large block count can overflow the
            // product.
            int seconds = blocks * (int)MasterSong.getInterval(MasterSong.BPM) / 1000;
            // seconds / 60 is already integer division; subtracting just under 0.5 and rounding
            // returns that same value for non-negative seconds.
            int minutes = Convert.ToInt32(seconds / 60 - 0.499999999999999);
            int remainder = seconds % 60;
            string secondsText;
            if (remainder < 10)
            {
                secondsText = "0" + Convert.ToString(remainder);
            }
            else
            {
                secondsText = Convert.ToString(remainder);
            }
            return Convert.ToString(minutes) + "m " + secondsText + "s";
        }

        /// <returns>The cue object that is currently playing. Used for the Sequencer to start and stop
        /// </returns>
        private Cue PlaySound(int sampletype, int packnumber, int loopnumber, int slicenumber, float pitch)
        {
            // Check if valid request
            if ((loopnumber > -1) && (packnumber > -1) && (slicenumber < 5) && (slicenumber > 0))
            {
                // Loop value
                string lnstr1 = "";
                // Pads loop numbers below 10 to two digits, so loop 7 becomes "07" in the cue
                // name.
                if (loopnumber < 10)
                {
                    lnstr1 = "0";
                }

                // Slice values
                string slicePattern = "1234";
                // wavMode remaps the requested slice through a four-character pattern, where slice
                // n takes the nth character. For example, mode 2 ("1214") turns slice 3 into slice
                // 1. Any mode other than 1 to 6 keeps "1234", which leaves the slice unchanged.
                if (wavMode[loopnumber, sampletype, packnumber] == 1)
                {
                    slicePattern = "1212";
                }
                if (wavMode[loopnumber, sampletype, packnumber] == 2)
                {
                    slicePattern = "1214";
                }
                if (wavMode[loopnumber, sampletype, packnumber] == 3)
                {
                    slicePattern = "1114";
                }
                if (wavMode[loopnumber, sampletype, packnumber] == 4)
                {
                    slicePattern = "1111";
                }
                if (wavMode[loopnumber, sampletype, packnumber] == 5)
                {
                    slicePattern = "1224";
                }
                if (wavMode[loopnumber, sampletype, packnumber] == 6)
                {
                    slicePattern = "1232";
                }
                slicenumber = Convert.ToInt32(slicePattern.Substring(slicenumber - 1, 1)); // Set new slicenumber

                // Play the sample
                Cue c = null;

                try
                {
                    // The name has the form folder_pack_LL-0S, from the folder and pack name
                    // tables.
                    string soundname = String.Format("{0}_{1}_{2}{3}-0{4}", foldername[sampletype], packnames[sampletype, packnumber], lnstr1, loopnumber, slicenumber);
                    // If GetCue throws, c stays null and null is returned. If only SetVariable
                    // throws, the cue still plays, but without the pitch set.
                    c = sndBank[sampletype].GetCue(soundname);
                    c.SetVariable(cPITCH, pitch);
                }
                catch { }

                if (c != null)
                {
                    c.Play();
                }
                // The cue is not disposed here; PlayCore keeps it in its channel slots and
                // disposes it later.
                return c;
            }
            else
            {
                return null;
            }
        }
    }
}
