/*
 * Runs the per-frame update for the game and holds the song editor's helpers for copying, pasting,
 * clearing and interpolating automation and blocks, plus auditioning and gamepad click detection.
 * Update reads the keyboard, keeps network and alert state current, picks a gamepad when exactly
 * one is connected, and on quit stops the sound, the network and both worker threads before
 * calling Exit. Playback and auditioning run on worker threads that poll the FIREplay and
 * fireAudition flags. playSong and AuditionInstantAny set up shared fields and then raise those
 * flags. Automation positions are counted as four slots per block column, as the (offset + cursX)
 * * 4 terms show.
 */
using System;
using System.Threading;
using System.Linq;
using MNCExtend;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using EZStorage;

namespace selbevex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Order matters here: newState is read near the start and copied to oldState near the end,
        /// so KeypressTest compares this frame's keys with the last frame's.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // In server mode 1 with a live session, fewer than two gamers and no playback on the
            // play core, this counts frames and starts a ping every 1001st frame, because the
            // counter is reset only once it passes 1000.
            if (uberservermode && currentmode == 1 && networkclass.networkSession != null)
            {
                if (networkclass.networkSession.AllGamers.Count < 2 && !inPlayCore)
                {
                    pingCounter++;
                    if (pingCounter > 1000)
                    {
                        pingCounter = 0;
                        // Morse_play is cleared before the ping thread starts, so that thread
                        // begins with it false.
                        if (Morse_play == true)
                        {
                            Morse_play = false;
                        }
                        // Each ping gets its own thread, so Update does not wait for it.
                        new Thread(playPing).Start();
                    }
                }
            }

            if (serverPlaySong == true)
            {
                ServerPlayNow();
            }

            if (UberServerHeld == true)
            {
                // sendTimer is compared with DateTime ticks, which are 100 ns each, so 30 * 1000 *
                // 1000 ticks is 3 seconds. For example, Interval 125 and SongLength 256 add
                // 32,000,000 ticks, so the hold clears 6.2 seconds after sendTimer.
                long tempTime = sendTimer + 30 * 1000 * 1000 + ((long)MasterSong.Interval * MasterSong.SongLength * 1000);
                if (System.DateTime.UtcNow.Ticks > tempTime)
                {
                    UberServerHeld = false;
                }
            }

            // add alert
            if (saveDevice.EZSA1 != null && (saveDevice.EZSA1 + "-" != "-"))
            {
                // For a non-null EZSA1, the test above passes only when it is non-empty. Both
                // fields are cleared after the alert is raised, so each disk message is shown
                // once.
                EZSetAlert(saveDevice.EZSA1, saveDevice.EZSA2, AlertTypes.disk);
                saveDevice.clear_EZSA2();
                saveDevice.clear_EZSA1();
            }

            // check demosong names, if uberservermodeallowed is false
            if (MasterSong.Name == "A69H87230932U09R203")
            {
                // allow playback of uber format
                if (!uberservermodeallowed)
                {
                    // uberservermodeallowed is set to true right after this, so the alert and the
                    // enable call happen only the first time a song with this name is seen.
                    EZSetAlert("Uber server mode enabled", "If you arent part of SOLNORIA, please dont use this", AlertTypes.transmit);
                    EnableUberServerMode(1);
                }
                uberservermodeallowed = true;
            }

            if (AllLoaded == true)
            {
                // Counts the first 25 frames after loading. On frame 20 the file list is forgotten
                // and the storage device prompt is shown.
                if (postloadedcounter < 25)
                {
                    postloadedcounter++;
                    if (postloadedcounter == 20)
                    {
                        forgetfiles();
                        sharedSaveDevice.PromptForDevice(); // this is to stop crash!!!! and makes drives eeeiligible!
                    }
                    if (postloadedcounter > 25)
                    {
                        postloadedcounter = 25;
                    }
                }
            }

            // UpdateKeyboard runs after the fresh state is read, so it sees this frame's keys
            // against oldState from the last frame.
            newState = Keyboard.GetState();
            UpdateKeyboard();

            DirtyAutoCount++;
            // DirtyAutoCount cycles through 0 to 100 and returns to 0 on the frame it would reach
            // 101.
            if (DirtyAutoCount > 100)
            {
                DirtyAutoCount = 0;
            }

            worldMatrix = Matrix.Identity;

            // This runs on every frame until a session exists, so creation is retried while
            // networkSession stays null.
            if (ftpservermode == true && networkclass.networkSession == null)
            {
                networkclass.ActualCreateSession("XL", 1); // private slots
            }

            // Vibration strength decays by 0.002 per frame and is clamped at 0. From 1.0 it
            // reaches 0 after 500 frames.
            vib -= 0.002f;
            if (vib < 0) { vib = 0; }

                

            // The frame's GameTime is kept in gTime so methods called without it can read the
            // current timing.
            gTime = gameTime;

            int c; // master for loop for closing nsos

            // for xbox live
            if (AllLoaded == true)
            {
                    // padselected is 0 until a pad is chosen. One is picked automatically only
                    // when exactly one of the four pads is valid, and the alert is raised in the
                    // same frame. Once it is non-zero, this block is skipped.
                    if (padselected == 0)
                    {
                        // update pad
                        
                        // only one pad connected?
                        if (padValid(1) == true && padValid(2) == false && padValid(3) == false && padValid(4) == false) 
                        {
                            padselected = 1;
                        }

                        if (padValid(1) == false && padValid(2) == true && padValid(3) == false && padValid(4) == false)
                        {
                            padselected = 2;
                        }


                        if (padValid(1) == false && padValid(2) == false && padValid(3) == true && padValid(4) == false)
                        {
                            padselected = 3;
                        }

                        if (padValid(1) == false && padValid(2) == false && padValid(3) == false && padValid(4) == true)
                        {
                            padselected = 4;
                        }

                        if (padselected != 0)
                        {
                            EZSetAlert("Single Pad Found", "Defaulting to available controller", AlertTypes.pad);
                        }
                        
                    }


                    // In trial mode the demo song is loaded once, and only after a pad has been
                    // chosen.
                    if (alreadyaskedfordemo == false)
                    {
                        if (padselected > 0)
                        {
                            if (Guide.IsTrialMode)
                            {
                                DoLoadDemo("demo1");
                                alreadyaskedfordemo = true;
                            }
                        }
                    }

                // CURRENT GAMER TAG STUFF

                if (padselected > 0)
                {
                    // currentGamer is cleared and looked up again every frame from the selected
                    // pad's player index, so a sign-out is picked up on the next frame.
                    currentGamer = null;

                    if (padselected == 1)
                    {
                        currentGamer = Gamer.SignedInGamers[PlayerIndex.One];
                    }

                    if (padselected == 2)
                    {
                        currentGamer = Gamer.SignedInGamers[PlayerIndex.Two];
                    }

                    if (padselected == 3)
                    {
                        currentGamer = Gamer.SignedInGamers[PlayerIndex.Three];
                    }

                    if (padselected == 4)
                    {
                        currentGamer = Gamer.SignedInGamers[PlayerIndex.Four];
                    }

                                                            
                                                            
                }

                if (quitGame == true)
                {
                    // quit is set before the sound stops and the threads end, so code in
                    // MNCExtend can see the shutdown while it runs; it is set again just
                    // before Exit.
                    MNCExtend.content.quit = true;

                    playMode = false;
                    creditsmode = false;
                    // Each of the ten channel sounds that is still playing is stopped at once, so
                    // none is left playing when the worker threads are joined.
                    for (c = 0; c <= 9; c++)
                    {
                        if (currentlyPlaying[c] != null)
                        {
                            if (currentlyPlaying[c].IsPlaying)
                            {
                                 currentlyPlaying[c].Stop(AudioStopOptions.Immediate);
                            }
                        }
                    }

                    // The network is stopped before the joins, so the session is already down
                    // while the threads finish their current work.
                    networkclass.StopNetwork();

                    // Both worker threads are joined before Exit, because each loops until
                    // quitGame and could still be holding sound instances.
                    playThread.Join();
                    auditionall.Join();

                    MNCExtend.content.quit = true;
                    // all subthreads must be aborted OR dispose of their SE instances in exit code!

                    Exit();
                }

                // Handle polling for our input and handling high-level input
                UpdateInput();

                // Update our previous gamerpad state to the current one at the end
                if (padselected > 0)
                {
                    // This keeps the gamer seen this frame for comparison on the next frame. It is
                    // updated only while a pad is selected.
                    previousGamer = currentGamer;
                }

                // end xbox live stuff
            }

            if (NMScurrentmenu == 14)
            {
                // On menu 14 the counter cycles through 0 to 500. The server status is polled once
                // per cycle, when the counter equals 85, and the menu list is then marked for
                // rebuilding.
                uberserveronlinecount++;
                if (uberserveronlinecount > 500)
                {
                    uberserveronlinecount = 0;
                }
                if (uberserveronlinecount == 85)
                {
                    UberServerOnline = networkclass.IsUberServerOnline();
                    MenuListIsValid = false;
                }
            }


            if (MenuListIsValid == false)
            {
                // The menu text is rebuilt whenever the list is invalid, except on menus 140 and
                // 141.
                if (!(NMScurrentmenu >= 140 && NMScurrentmenu <= 141))
                {
                    setmenutext(NMScurrentmenu);
                }
            }


            Messaging.UpdateMessages(gameTime);

            oldState = newState;

            // The base class update runs last, after all of this frame's game state has changed.
            base.Update(gameTime);
        }

        #region FILE NAME LISTING

        /// <summary>
        /// The int argument is ignored. The method only forwards to PlaySong().
        /// </summary>
        void PlaySong(int dummy)
        {
            PlaySong();
        }

        /// <summary>
        /// Sets up the playback state, then raises FIREplay as the last step so the waiting
        /// playThreadWorker starts with the positions and timers already in place.
        /// </summary>
        void playSong()
        {
            currentmode = 1;
            MasterSong.DoSongEnd();
            refreshSeq = true; // to force play position update(color)

            // The current position starts one column before the cursor's absolute column, while
            // playmodestartpos is the cursor's column itself.
            newsystemCurrentPos = (offset + cursX) - 1;
            playmodestartpos = (offset + cursX);

            playMode = true;

            // Ticks / 1000 gives units of 100 microseconds, so Interval * 10 of them equals
            // Interval milliseconds. For example, Interval 125 moves both timers back by 1250
            // units, which is 125 ms.
            basetimer = (System.DateTime.UtcNow.Ticks / 1000);
            basetimer -= System.Convert.ToInt64(MasterSong.Interval * 10.0f); // remove padding
            actualbasetimer = (System.DateTime.UtcNow.Ticks / 1000);
            actualbasetimer -= System.Convert.ToInt64(MasterSong.Interval * 10.0f);

            // initial bar
            preplayCursX = cursX;
            preplayOffsetX = offset;

            FIREplay = true;
        }

        /// <summary>
        /// Worker loop that sleeps in 5 ms steps until FIREplay is raised, clears the flag, resets
        /// newsystemPreviousPos and runs PlayCore. It returns when quitGame is set, which lets
        /// Update join it during shutdown.
        /// </summary>
        void playThreadWorker()
        {
            // set local cpu affinity to core 2
            ThreadCurrentThreadSetProcessorAffinity(AFFIN_PLAYCORE);

            while (!quitGame)
            {
                while (!FIREplay)
                {
                    if (quitGame) return;
                    // while menu just sleep to relieve stress.
                    Thread.Sleep(5);
                }
                // The flag is cleared before PlayCore runs, so a new request raised during
                // playback starts another run once PlayCore returns.
                FIREplay = false;
                // prepare core
                newsystemPreviousPos = -50;

                PlayCore();
            }
        }

        #endregion

        #region MISC GENERAL FUNCTIONS

        void FixFolder(int dummy)
        {
            // Song folders are rebuilt with the EZ5 pattern, except OldSongs, which is rebuilt
            // with the EZ4 pattern.
            if (currentDirectory != "OldSongs")
            {
                sharedSaveDevice.ExternalRebuild("SelbeVex", currentDirectory, "*.EZ5");
            }
            else
            {
                sharedSaveDevice.ExternalRebuild("SelbeVex", "OldSongs", "*.EZ4");
            }
            EZSetAlert("Rebuilt", "", AlertTypes.exclamation);
        }

        void NewAutomationClearBuffer(int dummy)
        {
            currentmode = Modeoption.automationControl;
            // With the buffer set to null, NewAutomationPasteBuffer does nothing until the buffer
            // is filled again.
            NewAutomationCopyBuffer = null;
        }

        void NewAutomationQuickCopyAndPasteBuffer(int dummy)
        {
            // Copies the selected automation range and pastes it straight away at the cursor
            // position.
            NewAutomationFillBuffer(0);
            NewAutomationPasteBuffer(0);
        }


        void NewAutomationFillBuffer(int dummy)
        {
            // switchAP runs first so AutomationStartPos is the lower bound. A start of -1 means no
            // selection, and nothing is copied.
            switchAP();
            currentmode = Modeoption.automationControl;
            int SS = AutomationStartPos;
            if (SS > -1)
            {
                // The buffer holds one row per slot from start up to, but not including, the end
                // slot: column 0 is the automation start, column 1 the end and column 2 the trick
                // value. For example, start 8 and end 12 give 4 rows, and AM_bufferlength becomes
                // 3.
                NewAutomationCopyBuffer = new float[(AutomationEndPos - SS), 3];

                int j = -1;
                for (int i = SS; i < AutomationEndPos; i++)
                {
                    j++;
                    NewAutomationCopyBuffer[j, 0] = MasterSong.Block[AutomationBlockNum(i), AutomationChannel].Automation[AutomationAutoNum(i)].start;
                    NewAutomationCopyBuffer[j, 1] = MasterSong.Block[AutomationBlockNum(i), AutomationChannel].Automation[AutomationAutoNum(i)].end;
                    NewAutomationCopyBuffer[j, 2] = MasterSong.Block[AutomationBlockNum(i), AutomationChannel].trickData[AutomationAutoNum(i)];
                }
                AM_bufferlength = j;

            }
        }

        void NewAutomationPasteBuffer(int dummy)
        {
            // The paste begins at AutomationCursX + (offset + cursX) * 4 on channel cursY and
            // writes one slot per buffer row. For example, offset 10, cursX 2 and AutomationCursX
            // 1 start at slot 49. A zero-row buffer writes nothing.
            currentmode = Modeoption.automationControl;
            if (NewAutomationCopyBuffer != null)
            {
                int j = -1;
                for (int i = AutomationCursX + ((offset + cursX) * 4); i <= (AutomationCursX + ((offset + cursX) * 4)) + NewAutomationCopyBuffer.GetLength(0) - 1; i++)
                {
                    j++;
                    MasterSong.Block[AutomationBlockNum(i), cursY].Automation[AutomationAutoNum(i)].start = NewAutomationCopyBuffer[j, 0];
                    MasterSong.Block[AutomationBlockNum(i), cursY].Automation[AutomationAutoNum(i)].end = NewAutomationCopyBuffer[j, 1];
                    MasterSong.Block[AutomationBlockNum(i), cursY].trickData[AutomationAutoNum(i)] = NewAutomationCopyBuffer[j, 2];
                    // Each block that is written gets VertexValid set to false.
                    MasterSong.Block[AutomationBlockNum(i), cursY].VertexValid = false;
                }
            }
        }

        #endregion
        #region MISC SONG EDITOR FUNCTIONS

        // fill the automation copy buffer internally
        void fillautomationcopybuffer()
        {
            // Copies into the fixed-size AM_ arrays rather than a new buffer, and leaves
            // AM_bufferlength as the last copied index. When there is no selection, the length is
            // left unchanged.
            switchAP();
            int SS = AutomationStartPos;
            if (SS > -1)
            {
                int j = -1;
                for (int i = SS; i < AutomationEndPos; i++)
                {
                    j++;
                    AM_automationCP[j, 0] = MasterSong.Block[AutomationBlockNum(i), AutomationChannel].Automation[AutomationAutoNum(i)].start;
                    AM_automationCP[j, 1] = MasterSong.Block[AutomationBlockNum(i), AutomationChannel].Automation[AutomationAutoNum(i)].end;
                    AM_trickCP[j, 0] = MasterSong.Block[AutomationBlockNum(i), AutomationChannel].trickData[AutomationAutoNum(i)];
                }
                AM_bufferlength = j;
            }
        }

        /// <summary>
        /// The buffer is filled only while AM_bufferlength is -1. The paste loop is inclusive, so
        /// AM_bufferlength + 1 slots are written to channel cursY from the cursor's slot.
        /// </summary>
        void copyandpastautomationcopybuffer()
        {
            if (AM_bufferlength == -1)
            {
                fillautomationcopybuffer();
            }

            if (AM_bufferlength > -1)
            {
                int j = -1;
                for (int i = AutomationCursX + ((offset + cursX) * 4); i <= (AutomationCursX + ((offset + cursX) * 4)) + AM_bufferlength; i++)
                {
                    j++;
                    MasterSong.Block[AutomationBlockNum(i), cursY].Automation[AutomationAutoNum(i)].start = AM_automationCP[j, 0];
                    MasterSong.Block[AutomationBlockNum(i), cursY].Automation[AutomationAutoNum(i)].end = AM_automationCP[j, 1];
                    MasterSong.Block[AutomationBlockNum(i), cursY].trickData[AutomationAutoNum(i)] = AM_trickCP[j, 0];
                }
            }
        }


        /// <summary>
        /// Pastes the AM_ buffer without refilling it. Nothing happens while AM_bufferlength is -1.
        /// </summary>
        void pastautomationcopybuffer()
        {
            if (AM_bufferlength > -1)
            {
                int j = -1;
                for (int i = AutomationCursX + ((offset + cursX) * 4); i <= (AutomationCursX + ((offset + cursX) * 4)) + AM_bufferlength; i++)
                {
                    j++;
                    MasterSong.Block[AutomationBlockNum(i), cursY].Automation[AutomationAutoNum(i)].start = AM_automationCP[j, 0];
                    MasterSong.Block[AutomationBlockNum(i), cursY].Automation[AutomationAutoNum(i)].end = AM_automationCP[j, 1];
                    MasterSong.Block[AutomationBlockNum(i), cursY].trickData[AutomationAutoNum(i)] = AM_trickCP[j, 0];
                }
            }
        }

        /// <summary>
        /// After the rectangle is put in order, each channel row from copyStartY to copyEndY has
        /// its automation slots copied from the snapshot, shifted so column copyStartX lands on
        /// column opos.
        /// </summary>
        void copypasteautomation(int opos)
        {
            // fiddle here so that co-ords can be left to right as well as right to left
            if (copyStartX > copyEndX)
            {
                int xcach1 = copyStartX;
                int xcach2 = copyEndX;
                copyStartX = xcach2;
                copyEndX = xcach1;
            }

            if (copyStartY > copyEndY)
            {
                int ycach1 = copyStartY;
                int ycach2 = copyEndY;
                copyStartY = ycach2;
                copyEndY = ycach1;
            }

            if (copyStartX > -1)
            {
                // The whole-song snapshot is taken only once until copyBufferFilled is cleared, so repeated
                // pastes reuse the first copy.
                if (copyBufferFilled == false)
                {
                    fillcopybuffer();
                }
                for (int Y = copyStartY; Y <= copyEndY; Y++)
                {
                    // Slot A is written to A + opos*4 - copyStartX*4. For example, copyStartX 3,
                    // copyEndX 4 and opos 10 read slots 12 to 19 and write slots 40 to 47.
                    for (int A = (copyStartX * 4); A <= (copyEndX * 4) + 3; A++)
                    {
                        MasterSong.Block[AutomationBlockNum(A+(opos*4)-(copyStartX*4)), Y].Automation[AutomationAutoNum(A+(opos*4)-(copyStartX*4))].start = CPautomationData[Y, A, 0];
                        MasterSong.Block[AutomationBlockNum(A+(opos*4)-(copyStartX*4)), Y].Automation[AutomationAutoNum(A+(opos*4)-(copyStartX*4))].end = CPautomationData[Y, A, 1];
                        MasterSong.Block[AutomationBlockNum(A+(opos*4)-(copyStartX*4)), Y].trickData[AutomationAutoNum(A+(opos*4)-(copyStartX*4))] = CPtrickData[Y, A];
                    }
                }
            }
        }

        /// <summary>
        /// The int argument is ignored. The method only forwards to deletecopyarea().
        /// </summary>
        void deletecopyarea(int dummy)
        {
            deletecopyarea();
        }

        /// <summary>
        /// Puts the selection rectangle in order and takes a snapshot if none is held, so the copy
        /// buffer has the content from before the clear. It then resets every block in the
        /// rectangle to its empty values.
        /// </summary>
        void deletecopyarea()
        {
            // fiddle here so that co-ords can be left to right as well as right to left
            if (copyStartX > copyEndX)
            {
                int xcach1 = copyStartX;
                int xcach2 = copyEndX;
                copyStartX = xcach2;
                copyEndX = xcach1;
            }

            if (copyStartY > copyEndY)
            {
                int ycach1 = copyStartY;
                int ycach2 = copyEndY;
                copyStartY = ycach2;
                copyEndY = ycach1;
            }

            if (copyBufferFilled == false)
            {
                fillcopybuffer();
            }
            for (int Y = copyStartY; Y <= copyEndY; Y++)
            {
                for (int X = copyStartX; X <= copyEndX; X++)
                {
                    // Cleared blocks get loop -1, which AuditionInstant treats as having no
                    // sample, slice 1 and pack -1. Each of the four slots gets trick 1.0 and
                    // automation 0.75 at both ends.
                    MasterSong.Block[X, Y].loopNumber = -1;
                    MasterSong.Block[X,Y].sliceNumber = 1;
                    MasterSong.Block[X, Y].packNumber = -1;
                    for (int A = 0; A <= 3; A++)
                    {
                        MasterSong.Block[X, Y].trickData[A] = 1.0f;
                        MasterSong.Block[X, Y].Automation[A].start = 0.75f;
                        MasterSong.Block[X, Y].Automation[A].end = 0.75f;
                    }
                }
            }

        }

        /// <summary>
        /// Takes a snapshot of all 10 channels by 256 columns. cpData is indexed column first,
        /// while CPautomationData and CPtrickData are indexed channel first with four slots per
        /// column. copyBufferFilled is then set so later pastes reuse this snapshot.
        /// </summary>
        void fillcopybuffer()
        {
            for (int Z = 0; Z <= 9; Z++)
            {
                for (int X = 0; X <= 255; X++)
                {
                    cpData[X, Z, 0] = MasterSong.Block[X, Z].loopNumber;
                    cpData[X, Z, 1] = MasterSong.Block[X, Z].sliceNumber;
                    cpData[X, Z, 2] = MasterSong.Block[X, Z].packNumber;
                }
            }

            for (int Y = 0; Y <= 9; Y++)
            {
                for (int X = 0; X <= 255; X++)
                {
                    // Each block's four slots are kept at slot index X * 4 + Z, as
                    // copypasteautomation reads them.
                    for (int Z = 0; Z <= 3; Z++)
                    {
                        CPautomationData[Y, X * 4 + Z, 0] = MasterSong.Block[X, Y].Automation[Z].start;
                        CPautomationData[Y, X * 4 + Z, 1] = MasterSong.Block[X, Y].Automation[Z].end;
                        CPtrickData[Y, X * 4 + Z] = MasterSong.Block[X, Y].trickData[Z];
                    }
                }
            }
            copyBufferFilled = true;
        }

        void unmuteALL()
        {
            // Unmutes all ten channels.
            for (int n = 0; n < 10; n++)
            {
                channelMuted[n] = false;
            }
        }

        /// <summary>
        /// The int argument is ignored. The method only forwards to clearSong().
        /// </summary>
        void clearSong(int dummy)
        {
            clearSong();
        }

        void clearSong()
        {
            // Mutes and menus are reset before the song data is cleared, then the editor view is
            // reset.
            unmuteALL();
            menuDisplay = false;
            YMenuOn = false;
            MasterSong.ClearSong();
            ResetToEditor(0);
        }
        #endregion
        #region !!!!!!!SONG EDITOR FUNCTIONS!!!!!!!

        // AUTO FILL 
        void autoFill()
        {
            // Numbers the slices 1 to 4 across the cursor column and the next three, and copies
            // the first column's pack and loop into the other three. For example, cursX 2 and
            // offset 10 fill columns 12 to 15.
            MasterSong.Block[cursX + offset, cursY].sliceNumber = 1;
            MasterSong.Block[cursX + offset+1, cursY].sliceNumber = 2;
            MasterSong.Block[cursX + offset+2, cursY].sliceNumber = 3;
            MasterSong.Block[cursX + offset + 3, cursY].sliceNumber = 4;

                MasterSong.Block[cursX + offset + 1, cursY].packNumber = MasterSong.Block[cursX + offset, cursY].packNumber;
                MasterSong.Block[cursX + offset+2, cursY].packNumber = MasterSong.Block[cursX + offset, cursY].packNumber;
                MasterSong.Block[cursX + offset+3, cursY].packNumber = MasterSong.Block[cursX + offset, cursY].packNumber;
                MasterSong.Block[cursX + offset + 1, cursY].loopNumber = MasterSong.Block[cursX + offset, cursY].loopNumber;
                MasterSong.Block[cursX + offset+2, cursY].loopNumber = MasterSong.Block[cursX + offset, cursY].loopNumber;
                MasterSong.Block[cursX + offset+3, cursY].loopNumber = MasterSong.Block[cursX + offset, cursY].loopNumber;

                    // The copy range is then set to those four columns on the current row, and a
                    // fresh snapshot is taken.
                    copyStartX = offset + cursX;
                    copyEndX = (offset + cursX + 3);
                    copyStartY = cursY;
                    copyEndY = (cursY);
                    fillcopybuffer();
        }

        void ActualStopAudition()
        {
            // The thread is moved to processor 1 before stopping the sound. Any exception from
            // Stop is swallowed.
            ThreadCurrentThreadSetProcessorAffinity(1); // do not hinder the audio or other essential functions..

            if (currentlyPlayingAudition != null)
            {
                try
                {
                    currentlyPlayingAudition.Stop(AudioStopOptions.Immediate);
                }
                catch
                {
                    // user has quit game while this is still trying to stop..
                }
            }
        }

        void StopAudition()
        {
            // Only raises the flag. AuditionInstantAll checks it and ends its current run.
            stopaudition = true;
        }

        void AuditionInstant()
        {
            // Does nothing unless AuditionOnSelect is on. Any sound already playing is stopped
            // first, so only one audition plays at a time.
            if (AuditionOnSelect)
            {
                if (currentlyPlayingAudition != null)
                {
                    try
                    {
                        currentlyPlayingAudition.Stop(AudioStopOptions.Immediate);
                    }
                    catch { }
                }

                int X = (offset + cursX);


                // A loop number of -1 marks an empty block, and nothing is played for it.
                if (MasterSong.Block[X, cursY].loopNumber > -1)
                {

                    ctype = getCtype(cursY);

                    int pat = MasterSong.Block[X, cursY].loopNumber;
                    int slice = MasterSong.Block[X, cursY].sliceNumber;
                    int sampletype = ctype;
                    int pack = MasterSong.Block[X, cursY].packNumber;


                    currentlyPlayingAudition = PlaySound(sampletype, pack, pat, slice, MasterSong.Freq);
                    if (currentlyPlayingAudition != null)
                    {
                        try
                        {
                            // Audition volume is set to 999, and any failure to set it is ignored.
                            currentlyPlayingAudition.SetVariable(cVOLUME, 999); // full is 999 (not same range as low volume)
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Worker that waits for fireAudition, then plays slices 1 to 4 of the stored pack and
        /// pattern, each held for Interval milliseconds. For example, Interval 125 gives about 500
        /// ms in total. It returns when quitGame is set.
        /// </summary>
        void AuditionInstantAll()
        {
            ThreadCurrentThreadSetProcessorAffinity(AFFIN_PLAYCORE);

            while (!quitGame)
            {
                // make sure we are a real thread of course
                Thread.CurrentThread.IsBackground = true;
                while (!fireAudition)
                {
                    if (quitGame) return;
                    Thread.Sleep(5);
                }
                Thread.CurrentThread.IsBackground = false;
                fireAudition = false;

                isAuditioning = true;
                stopaudition = false;
                
                int z = 0;
                // z runs from 1 to 5, but nothing is played when z is 5, so exactly four slices
                // play unless stopaudition ends the run early.
                while (z < 5 && stopaudition == false)
                {
                    z++;
                    if (z < 5)
                    {
                        AuditionInstantAnyEngine(aiaepackg, aiaesampletypeg, aiaepatterng, z);
                        tmptimer = System.DateTime.UtcNow.Ticks / 10000;
                        // Ticks / 10000 is milliseconds. The thread spins without sleeping until
                        // one Interval has passed or a stop is requested.
                        while (((System.DateTime.UtcNow.Ticks / 10000) - tmptimer) < MasterSong.Interval && stopaudition == false)
                        {
                            if (stopaudition == true)
                            {
                                isAuditioning = false;
                                if (currentlyPlayingAudition != null)
                                {
                                    try
                                    {
                                        currentlyPlayingAudition.Stop(AudioStopOptions.Immediate);
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
                // StopAudition sets the flag back to true, so it stays true until the next run
                // clears it at its start.
                stopaudition = false;
                StopAudition();
                isAuditioning = false;
            }
        }

        void AuditionInstantAny(int aiaepack, int aiaesampletype, int aiaepattern, int aiaeslice)
        {

            // A positive slice is played at once on the calling thread. stopaudition is raised
            // first, so a running four-slice audition ends.
            if (aiaeslice > 0)
            {
                stopaudition = true;
                // stop and play this single slice!
                AuditionInstantAnyEngine(aiaepack, aiaesampletype, aiaepattern, aiaeslice);
                return;
            }

            stopaudition = true;
            // The parameters are stored before fireAudition is raised, so the worker reads the new
            // values when it wakes.
            aiaepackg = aiaepack;
            aiaesampletypeg = aiaesampletype;
            aiaepatterng = aiaepattern;
            fireAudition = true;

        }

        void StartAuditionInstantAll()
        {
            // Runs the audition loop on the calling thread, and it returns only when quitGame is
            // set.
            AuditionInstantAll();
        }

        #endregion

        #region New Alert System

        bool KeypressTest(Keys theKey)
        {
            // True only on the frame the key goes down, since oldState holds the previous frame's
            // keys.
            if (newState.IsKeyDown(theKey) && oldState.IsKeyUp(theKey)) { return true; }
            return false;
        }

        #endregion
        #region COMMON INTERNAL

        void AuditionInstantAnyEngine(int aiapack, int aiasampletype, int aiapattern, int aiaslice)
        {
            // Stops any current audition, plays the given slice at the song frequency and sets
            // full volume. It does nothing unless AuditionOnSelect is on.
            if (AuditionOnSelect)
            {
                if (currentlyPlayingAudition != null)
                {
                    try
                    {
                        currentlyPlayingAudition.Stop(AudioStopOptions.Immediate);
                    }
                    catch { }
                }

                currentlyPlayingAudition = PlaySound(aiasampletype, aiapack, aiapattern, aiaslice, MasterSong.Freq);
                if (currentlyPlayingAudition != null)
                {
                    try
                    {
                        currentlyPlayingAudition.SetVariable(cVOLUME, 999);
                    } catch {}
                }

            }

        }

        #endregion

        #region NOTE INTERPOLATION FUNCTIONS
        void switchAP()
        {
            // The start differs from the minimum only when it is greater than the end. In that
            // case, positions and their values are swapped together so each value stays with its
            // position.
            if (AutomationStartPos != Math.Min(AutomationStartPos, AutomationEndPos))
            {
                // switch sp and ep around
                int cachit;
                float cachitme;
                cachit = AutomationStartPos;
                AutomationStartPos = AutomationEndPos;
                AutomationEndPos = cachit;
                cachitme = AutomationEndValue;
                AutomationEndValue = AutomationStartValue;
                AutomationStartValue = cachitme;
            }
        }

        void interpolate(int AStartPos, float AStartValue, int AEndPos, float AEndValue, int AChannel)
        {
            // Fills slots from AStartPos up to, but not including, the end with a straight line.
            // Each slot's start and end are one step apart, so slots join without gaps.
            if (AChannel > -1 && AEndPos > -1 && AStartPos > -1)
            {
                float diff = AEndValue - AStartValue;
                int MaxPos = AEndPos - AStartPos;
                // For example, value 0 to 1 over positions 0 to 4 gives a step of 0.25, so slot 0
                // gets 0 to 0.25 and slot 3 gets 0.75 to 1. When both positions are equal the loop
                // does not run.
                float incr = diff / MaxPos;
                float vout = AStartValue;

                int stopPos = AEndPos;
                // The fill is cut off at AutomationEndPos even when AEndPos is greater.
                if (stopPos > AutomationEndPos)
                {
                    stopPos = AutomationEndPos;
                }
                for (int i = AStartPos; i < stopPos; i++)
                {
                    MasterSong.Block[AutomationBlockNum(i), AChannel].Automation[AutomationAutoNum(i)].start = vout;
                    MasterSong.Block[AutomationBlockNum(i), AChannel].Automation[AutomationAutoNum(i)].end = vout + incr;
                    MasterSong.Block[AutomationBlockNum(i), AChannel].VertexValid = false;
                    vout += incr;
                }
            }
        }

        /// <summary>
        /// Puts the positions in order, then sets every slot from the lower position up to, but not
        /// including, the higher one to AStartValue, and clears VertexValid on each block written.
        /// </summary>
        void Trickinterpolate(int AStartPos, float AStartValue, int AEndPos, float AEndValue, int AChannel)
        {
            if (AChannel > -1)
            {
                if (AEndPos < AStartPos)
                {
                    int swp=AEndPos;
                    AEndPos = AStartPos;
                    AStartPos = swp;
                }

                if (AEndPos > -1 && AStartPos > -1)
                {
                    for (int i = AStartPos; i < AEndPos; i++)
                    {
                        MasterSong.Block[AutomationBlockNum(i), AChannel].trickData[AutomationAutoNum(i)] = AStartValue;
                        MasterSong.Block[AutomationBlockNum(i), AChannel].VertexValid = false;
                    }
                }
            }
        }



        #endregion

        #region Called by form3formvars
        // shortcuts for form3

        public static string CurrentGamerTag()
        {
            // Looks up the signed-in gamer for the selected pad. If no pad is selected, or the
            // gamer has signed out, reading Gamertag fails and "NoName" is returned.
            SignedInGamer current1 = null;

            if (padselected == 1)
            {
                current1 = Gamer.SignedInGamers[PlayerIndex.One];
            }

            if (padselected == 2)
            {
                current1 = Gamer.SignedInGamers[PlayerIndex.Two];
            }

            if (padselected == 3)
            {
                current1 = Gamer.SignedInGamers[PlayerIndex.Three];
            }

            if (padselected == 4)
            {
                current1 = Gamer.SignedInGamers[PlayerIndex.Four];
            }

            string tmpGT;
            tmpGT = "NoName";
            try
            {
                tmpGT = current1.Gamertag;
            }
            catch { // this occurs when playing but no longer signed in.
            }

            return tmpGT;
        }

        bool wasTapped(string button)
        {
            // A tap is a button whose holding flag is still set while the pad now reports it
            // released. Button names other than A, B, X and Y return false.
            bool WasTapped = false;

            switch (button)
            {
                case "A":
                    if (aholding == true)
                    {
                        if (currentState.Buttons.A == ButtonState.Released)
                        {
                            WasTapped = true;
                        }
                    }
                    break;
                case "X":
                    if (xholding == true)
                    {
                        if (currentState.Buttons.X == ButtonState.Released)
                        {
                            WasTapped = true;
                        }
                    }
                    break;
                case "Y":
                    if (yholding == true)
                    {
                        if (currentState.Buttons.Y == ButtonState.Released)
                        {
                            WasTapped = true;
                        }
                    }
                    break;
                case "B":
                    if (bholding == true)
                    {
                        if (currentState.Buttons.B == ButtonState.Released)
                        {
                            WasTapped = true;
                        }
                    }
                    break;
            }

            return WasTapped;
        }

        void updatedblclick()
        {

            // On a release edge, the last release time is moved to the previous slot before the
            // current one is overwritten below. Reversing these two blocks would make both times
            // equal.
            if (currentState.IsButtonUp(Buttons.A) == true && previousGamePadState.IsButtonDown(Buttons.A) == true)
            {
                aclicktimeprev = aclicktime;
            }
            if (currentState.IsButtonUp(Buttons.B) == true && previousGamePadState.IsButtonDown(Buttons.B) == true)
            {
                bclicktimeprev = bclicktime;
            }
            if (currentState.IsButtonUp(Buttons.X) == true && previousGamePadState.IsButtonDown(Buttons.X) == true)
            {
                xclicktimeprev = xclicktime;
            }
            if (currentState.IsButtonUp(Buttons.Y) == true && previousGamePadState.IsButtonDown(Buttons.Y) == true)
            {
                yclicktimeprev = yclicktime;
            }

            // update current times
            if (currentState.IsButtonUp(Buttons.A) == true && previousGamePadState.IsButtonDown(Buttons.A) == true)
            {
                // Release times are stored in milliseconds, since Ticks / 10000 is ms.
                aclicktime = DateTime.UtcNow.Ticks / 10000;
            }
            if (currentState.IsButtonUp(Buttons.B) == true && previousGamePadState.IsButtonDown(Buttons.B) == true)
            {
                bclicktime = DateTime.UtcNow.Ticks / 10000;
            }
            if (currentState.IsButtonUp(Buttons.X) == true && previousGamePadState.IsButtonDown(Buttons.X) == true)
            {
                xclicktime = DateTime.UtcNow.Ticks / 10000;
            }
            if (currentState.IsButtonUp(Buttons.Y) == true && previousGamePadState.IsButtonDown(Buttons.Y) == true)
            {
                yclicktime = DateTime.UtcNow.Ticks / 10000;
            }

            // sometimes, when holding down the buttons on a slow pc, a combination of the left, right, up and down controls pass and count as ABYX
            // so this code resets the clicks back asap
            if (currentState.DPad != new GamePadDPad() || currentState.ThumbSticks.Left.X < -0.2f || currentState.ThumbSticks.Left.X > 0.2f
                 || currentState.ThumbSticks.Left.Y < -0.2f || currentState.ThumbSticks.Left.Y > 0.2f || currentState.ThumbSticks.Right.X < -0.2f
                 || currentState.ThumbSticks.Right.X > 0.2f || currentState.ThumbSticks.Right.Y < -0.2f || currentState.ThumbSticks.Right.Y > 0.2f)
            {
                // reset them to prevent incorrect dblclick values
                aclicktimeprev = 0;
                // A previous time of 0 makes doubleclicked return false until two new releases are
                // recorded.
                bclicktimeprev = 0;
                xclicktimeprev = 0;
                yclicktimeprev = 0;
                aclicktime = 1001;
                bclicktime = 1001;
                xclicktime = 1001;
                yclicktime = 1001;
            }
        }

        void resetdblclick()
        {
            // reset them to prevent incorrect dblclick values

            aclicktimeprev = 0;
            // These are the same reset values used in updatedblclick.
            bclicktimeprev = 0;
            xclicktimeprev = 0;
            yclicktimeprev = 0;
            aclicktime = 1001;
            bclicktime = 1001;
            xclicktime = 1001;
            yclicktime = 1001;
        }

        bool doubleclicked(string button)
        {
            bool IsDoubleClick = false;
            // Two releases less than 550 ms apart count. Both times are then set to 0, so the
            // same pair cannot fire again.
            int timingspan = 550;

            switch (button)
            {
                case "A":
                    // For example, releases at 1000 ms and 1400 ms are 400 ms apart, which is
                    // under 550, so this returns true. A previous time of 0 never counts.
                    if ((aclicktime - aclicktimeprev) < timingspan && aclicktimeprev > 0)
                    {
                        aclicktime = 0;
                        aclicktimeprev = 0;
                        IsDoubleClick = true;
                    }
                    break;
                case "B":
                    if ((bclicktime - bclicktimeprev) < timingspan && bclicktimeprev > 0)
                    {
                        bclicktime = 0;
                        bclicktimeprev = 0;
                        IsDoubleClick = true;
                    }
                    break;
                case "X":
                    if ((xclicktime - xclicktimeprev) < timingspan && xclicktimeprev > 0)
                    {
                        xclicktime = 0;
                        xclicktimeprev = 0;
                        IsDoubleClick = true;
                    }
                    break;
                case "Y":
                    if ((yclicktime - yclicktimeprev) < timingspan && yclicktimeprev > 0)
                    {
                        yclicktime = 0;
                        yclicktimeprev = 0;
                        IsDoubleClick = true;
                    }
                    break;
            }

            return IsDoubleClick;
        }
        #endregion
    }
}
