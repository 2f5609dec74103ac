/*
 * Handles per-frame controller input for the sequencer editor, play mode and an optional DJ
 * turntable controller, plus the help popups these inputs can open. InputGetPad picks the active
 * pad from whichever port presses Back, InputDJHeroCheck finds or drops a turntable on another
 * port, and InputHandleEuphoria refreshes djheropadstate and vibration for it. InputEditor then
 * reads currentState and djheropadstate, moving the cursor, scroll offset and selection, opening
 * context menus, tapping tempo, and starting or stopping playback. In play mode the turntable
 * writes crossfade and rotary overrides into xfadeOverRide and rotaryOverRide, and steps a
 * requested performance position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace selbevex
{
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Marks popup slot 1 as seen this session so the LeftShoulder check in InputEditor goes
        /// straight to automation mode next time. The three buttons open tutorial menu 3, switch to
        /// automation control, or call VoidPopupWithResetToAutomation with argument 1.
        /// </summary>
        private void AutomationHelp(int dummy)
        {
            contextmenu_popup_have_seen_this_session[1] = true;
            GRButtons[] Buttons = new GRButtons[3];
            Buttons[0] = new GRButtons();
            Buttons[0].Text = "Show more tutorials";
            Buttons[0].Action = ShowMenu;
            Buttons[0].Argument = 3;
            Buttons[1] = new GRButtons();
            Buttons[1].Text = "Close and go to Automation Mode";
            Buttons[1].Action = ResetToEditor;
            Buttons[1].Argument = Modeoption.automationControl;
            Buttons[2] = new GRButtons();
            Buttons[2].Text = "Close and go to Automation Mode (never show again)";
            Buttons[2].Action = VoidPopupWithResetToAutomation;
            Buttons[2].Argument = 1;
            GuideReplacement("Automation Quick Help", "", "", false, "automation", Buttons);
        }

        /// <summary>
        /// Shows once per session through flag 40 unless forceShow is 1. Only the unforced case
        /// loads the "demo1" project first, so reopening from a menu leaves the current song alone.
        /// Trial mode adds an upgrade button to the list.
        /// </summary>
        private void WelcomeToSelbevex(int forceShow)
        {
            if ((contextmenu_popup_have_seen_this_session[40] == false) || (forceShow == 1)) {
                if (forceShow != 1) {
                    DoLoadDemo("demo1");
                }
                contextmenu_popup_have_seen_this_session[40] = true;
                GRButtons[] Buttons = new GRButtons[5];
                if (Guide.IsTrialMode) {
                    Buttons = new GRButtons[] {
                        Button("View Editor Controls", Controls1, 1),
                        Button("View Automation Controls", Controls2, 1),
                        Button("More Tutorials", ShowMenu, 3),
                        Button("Upgrade to full version", purchaseFullVersion, 0),
                        Button("Close", ResetToEditor, 0)
                    };
                } else {
                    Buttons = new GRButtons[] {
                        Button("View Controls", Controls1, 1),
                        Button("View Automation Controls", Controls2, 1),
                        Button("More Tutorials", ShowMenu, 3),
                        Button("Close", ResetToEditor, 0)
                    };
                }
                GuideReplacement("Welcome to selbevex", "", "", false, "gettingstarted", Buttons);
            }
        }

        /// <summary>
        /// Uses contextmenu_popup_dont_show[41] as its shown flag, so after one showing it appears
        /// only when forceShow is 1.
        /// </summary>
        private void WelcomeToDJHero(int forceShow)
        {
            if ((contextmenu_popup_dont_show[41] == false) || (forceShow == 1)) {
                contextmenu_popup_dont_show[41] = true;
                GRButtons[] Buttons = new GRButtons[5];
                Buttons = new GRButtons[] {
                    Button("DJ Controller Automation Controls", DJHControls1, 0),
                    Button("DJ Controller Performance Mode", DJHControls2, 0),
                    Button("More Tutorials", ShowMenu, 3),
                    Button("Close", ResetToEditor, 0)
                };
                GuideReplacement("DJ Turntable Controller Help", "", "", false, "welcometodjhero", Buttons);
            }
        }

        /// <summary>
        /// Runs once per frame. The first branch covers edit mode (tap tempo) or play mode
        /// (turntable mixing and seeking). The block after it scrolls, opens menus and starts or
        /// stops playback.
        /// </summary>
        private void InputEditor()
        {
            automationmode = false;
            if (!playMode) {
                if (DJHjustPressed("Y")) {
                    // Tap tempo: each turntable Y press is timed in milliseconds, and a gap of
                    // more than 4000 ms since the last tap starts a new tap series.
                    long msecsNow = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
                    if ((msecsNow - tapBpmPrev) > 4000) {
                        tapBpmArrayPointer = 0;
                    }
                    if (tapBpmArrayPointer == 0) {
                        msecsFirst = msecsNow;
                        tapBpmArrayPointer = 1;
                    } else {
                        // tapBpmArrayPointer counts the intervals since the first tap. The
                        // products and the divisor are integers, so bpmc has no fraction. Example:
                        // taps at 0, 500 and 1000 ms give 60000*1/500 = 120, then 60000*2/1000 =
                        // 120.
                        double bpmc = 60000 * tapBpmArrayPointer / (msecsNow - msecsFirst);
                        MasterSong.BPM = Convert.ToInt32(Math.Round(bpmc * 100) / 100);
                        // Results above 155 are halved, so taps at 180 BPM set 90.
                        if (MasterSong.BPM > 155) {
                            MasterSong.BPM = MasterSong.BPM / 2;
                        }
                        MasterSong.SetBPM();
                        tapBpmArrayPointer = tapBpmArrayPointer + 1;
                    }
                    tapBpmPrev = msecsNow;
                }
            } else if (playMode) {
                // In play mode the right stick Y acts as a crossfader and right stick X as a
                // rotary knob.
                float cfade = djheropadstate.ThumbSticks.Right.Y;
                previousRotart = currentRotary;
                currentRotary = djheropadstate.ThumbSticks.Right.X;
                float rotaryDelta = currentRotary - previousRotart;
                prevcalcRotary = calcRotary;
                // Only moves smaller than 1 in a single frame are added to calcRotary; larger
                // jumps are dropped so the accumulated value does not leap.
                if (Math.Abs(rotaryDelta) < 1) {
                    calcRotary = calcRotary + rotaryDelta;
                }
                // A third of the accumulated change is used. It is subtracted, so positive knob
                // motion lowers the override.
                float rotaryAmount = (calcRotary - prevcalcRotary) / 3;
                // Each held button (A, Y, X, B) owns a pair of override slots (0-1, 2-3, 4-5,
                // 6-7). A positive crossfade goes to the even slot and the magnitude of a negative
                // one goes to the odd slot, with the other set to 0. Example: cfade = -0.4 gives
                // [0] = 0 and [1] = 0.4.
                if (djheropadstate.IsButtonDown(Buttons.A)) {
                    this.xfadeOverRide[0] = 0;
                    this.xfadeOverRide[1] = 0;
                    if (cfade > 0) {
                        this.xfadeOverRide[0] = cfade;
                    }
                    if (cfade < 0) {
                        this.xfadeOverRide[1] = (0 - cfade);
                    }
                    // The odd rotary slot copies the even one, so both channels of a pair share
                    // one rotary value.
                    this.rotaryOverRide[0] = this.rotaryOverRide[0] - rotaryAmount;
                    this.rotaryOverRide[1] = this.rotaryOverRide[0];
                }
                if (djheropadstate.IsButtonDown(Buttons.Y)) {
                    this.xfadeOverRide[2] = 0;
                    this.xfadeOverRide[3] = 0;
                    if (cfade > 0) {
                        this.xfadeOverRide[2] = cfade;
                    }
                    if (cfade < 0) {
                        this.xfadeOverRide[3] = (0 - cfade);
                    }
                    this.rotaryOverRide[2] = this.rotaryOverRide[2] - rotaryAmount;
                    this.rotaryOverRide[3] = this.rotaryOverRide[2];
                }
                if (djheropadstate.IsButtonDown(Buttons.X)) {
                    this.xfadeOverRide[4] = 0;
                    this.xfadeOverRide[5] = 0;
                    if (cfade > 0) {
                        this.xfadeOverRide[4] = cfade;
                    }
                    if (cfade < 0) {
                        this.xfadeOverRide[5] = (0 - cfade);
                    }
                    this.rotaryOverRide[4] = this.rotaryOverRide[4] - rotaryAmount;
                    this.rotaryOverRide[5] = this.rotaryOverRide[4];
                }
                if (djheropadstate.IsButtonDown(Buttons.B)) {
                    this.xfadeOverRide[6] = 0;
                    this.xfadeOverRide[7] = 0;
                    if (cfade > 0) {
                        this.xfadeOverRide[6] = cfade;
                    }
                    if (cfade < 0) {
                        this.xfadeOverRide[7] = (0 - cfade);
                    }
                    this.rotaryOverRide[6] = this.rotaryOverRide[6] - rotaryAmount;
                    this.rotaryOverRide[7] = this.rotaryOverRide[6];
                }
                // Keeps all eight rotary overrides within 0 to 1 after the adjustments above.
                for (int rotl = 0; rotl < 8; rotl++) {
                    if (this.rotaryOverRide[rotl] < 0) {
                        this.rotaryOverRide[rotl] = 0;
                    }
                    if (this.rotaryOverRide[rotl] > 1) {
                        this.rotaryOverRide[rotl] = 1;
                    }
                }
                if (DJHjustPressed("Back")) {
                    perfMode = true;
                }
                // Left and Right move the requested performance position back or forward by
                // REQperfDistance, clamped to 0..SongLength. perfmodejustchangedsettings flags
                // that a new request is pending.
                if (DJHjustPressed("Left")) {
                    perfmodejustchangedsettings = true;
                    REQperfPosition -= REQperfDistance;
                    if (REQperfPosition < 0) {
                        REQperfPosition = 0;
                    }
                    if (REQperfPosition > MasterSong.SongLength) {
                        REQperfPosition = MasterSong.SongLength;
                    }
                }
                if (DJHjustPressed("Right")) {
                    perfmodejustchangedsettings = true;
                    REQperfPosition += REQperfDistance;
                    if (REQperfPosition < 0) {
                        REQperfPosition = 0;
                    }
                    if (REQperfPosition > MasterSong.SongLength) {
                        REQperfPosition = MasterSong.SongLength;
                    }
                }
                if (DJHjustPressed("Up")) {
                    perfmodejustchangedsettings = true;
                    // The jump distance doubles or halves between a floor of 2 and a ceiling of
                    // 16. Integer halving of an odd value rounds down before the floor is
                    // applied.
                    REQperfDistance *= 2;
                    if (REQperfDistance > 16) {
                        REQperfDistance = 16;
                    }
                }
                if (DJHjustPressed("Down")) {
                    perfmodejustchangedsettings = true;
                    REQperfDistance /= 2;
                    if (REQperfDistance < 2) {
                        REQperfDistance = 2;
                    }
                }
            }
            // Holding turntable A scrolls with the left stick: the offset changes by stick Y times
            // 2000, then is clamped to 0..255-scrolloffset. Example: Y = 0.5 adds 1000 and the
            // clamp brings it back to the limit. The cursor jumps to column 7 when moving forward
            // and to column 0 when moving back.
            if (djheropadstate.IsButtonDown(Buttons.A)) {
                Messaging.stopAlert();
                if (djheropadstate.ThumbSticks.Left.Y > 0) {
                    this.cursX = 7;
                }
                if (djheropadstate.ThumbSticks.Left.Y < 0) {
                    this.cursX = 0;
                }
                this.offset = Convert.ToInt32(this.offset + (djheropadstate.ThumbSticks.Left.Y * 2000));
                if (this.offset < 0) {
                    this.offset = 0;
                }
                if (this.offset > (255 - this.scrolloffset)) {
                    this.offset = (255 - this.scrolloffset);
                }
                this.refreshSeq = true;
            }
            {
                // Trigger scrolling works only while the other trigger is fully released and the
                // pressed one is past 0.2. The offset moves by trigger value times 2 per frame, so
                // a full pull moves 2 columns.
                if (currentState.Triggers.Right == 0) {
                    if ((currentState.Triggers.Left > 0.2) && ((this.cursX + this.offset) > 0)) {
                        this.fastscroll = true;
                        Messaging.stopAlert();
                        this.cursX = 0;
                        this.offset = Convert.ToInt32(this.offset - (currentState.Triggers.Left * 2));
                        if (this.offset < 0) {
                            this.offset = 0;
                        }
                        this.refreshSeq = true;
                    }
                }
                if (currentState.Triggers.Left == 0) {
                    // Forward scrolling stops once offset plus cursor reaches SongLength.
                    // MasterSong.DoSongEnd is called after each forward step.
                    if ((currentState.Triggers.Right > 0.2) && ((this.offset + this.cursX) < MasterSong.SongLength)) {
                        this.fastscroll = true;
                        Messaging.stopAlert();
                        this.cursX = 7;
                        this.offset = Convert.ToInt32(this.offset + (currentState.Triggers.Right * 2));
                        if (this.offset > (255 - this.scrolloffset)) {
                            this.offset = (255 - this.scrolloffset);
                        }
                        this.refreshSeq = true;
                        MasterSong.DoSongEnd();
                    }
                }
                // Releasing Back sets mode 99 and clears visBuffer1's device to transparent black.
                if (justReleased("Back")) {
                    currentmode = 99;
                    visBuffer1.GraphicsDevice.Clear(new Color(0, 0, 0, 0));
                }
                if (!playMode) {
                    if (justPressed("Left")) {
                        cursX--;
                    }
                    if (justPressed("Right")) {
                        cursX++;
                    }
                    if (justPressed("Up")) {
                        cursY--;
                    }
                    if (justPressed("Down")) {
                        cursY++;
                    }
                    // A double-click of A opens the insert menu. A single press records the
                    // selection start.
                    if (doubleclicked("A")) {
                        InsertMenuIncTuts(0);
                    }
                    if (justReleased("Y")) {
                        TheButtonThatCausedTheMenuToOpen = "Y";
                        currentcmMenuPos = 0;
                        MenuPixelOffset = 300 - (currentMenuPos * 64);
                        MenuListIsValid = false;
                        NMScurrentmenu = 5;
                        currentmode = 4;
                        contextmenu_popup = false;
                        contextanchor = 3;
                        anchorOnRight = false;
                        anchorOnBottom = false;
                        // The menu is anchored at the cursor cell: columns are 128 pixels apart
                        // from x = 209 and rows 64 apart from y = 120. Example: cursX = 2, cursY =
                        // 1 gives (465, 184).
                        contextmenu_x = 209 + (cursX * 128);
                        contextmenu_y = 120 + (cursY * 64);
                    }
                    if (justReleased("X")) {
                        TheButtonThatCausedTheMenuToOpen = "X";
                        xheld = false;
                        currentcmMenuPos = 0;
                        MenuPixelOffset = 300 - (currentMenuPos * 64);
                        MenuListIsValid = false;
                        NMScurrentmenu = 80;
                        currentmode = 4;
                        contextmenu_popup = false;
                        contextanchor = 3;
                        anchorOnRight = false;
                        anchorOnBottom = false;
                        contextmenu_x = 209 + (cursX * 128);
                        contextmenu_y = 120 + (cursY * 64);
                    }
                    // A press sets both selection corners at the song column (cursX + offset) and
                    // current row. While A is held the end corner follows the cursor. Any change
                    // empties copyBufferFilled.
                    if (justPressed("A")) {
                        this.copyStartX = this.cursX + this.offset;
                        this.copyStartY = this.cursY;
                        this.copyEndX = this.copyStartX;
                        this.copyEndY = this.copyStartY;
                        this.copyBufferFilled = false;
                    }
                    if (aheld) {
                        this.copyBufferFilled = false;
                        this.copyEndX = this.cursX + this.offset;
                        this.copyEndY = this.cursY;
                    }
                    justReleased("A");
                    if (justPressed("LeftShoulder")) {
                        refreshSeq = true;
                        // The first LeftShoulder press in a session shows the automation help
                        // unless that popup was turned off. Later presses go straight to
                        // automation mode.
                        if ((contextmenu_popup_have_seen_this_session[1] == false) && (contextmenu_popup_dont_show[1] == false)) {
                            AutomationHelp(0);
                        } else {
                            GoToAutomationMode(0);
                        }
                    }
                }
                // B opens context menu 81 at the cursor in edit mode, set up the same way as the X
                // menu.
                if (justReleased("B") && (!playMode)) {
                    TheButtonThatCausedTheMenuToOpen = "B";
                    xheld = false;
                    currentcmMenuPos = 0;
                    MenuPixelOffset = 300 - (currentMenuPos * 64);
                    MenuListIsValid = false;
                    NMScurrentmenu = 81;
                    currentmode = 4;
                    contextmenu_popup = false;
                    contextanchor = 3;
                    anchorOnRight = false;
                    anchorOnBottom = false;
                    contextmenu_x = 209 + (cursX * 128);
                    contextmenu_y = 120 + (cursY * 64);
                }
                if (!playMode) {
                    // In edit mode, releasing Back opens main menu 1 at its first entry with mode
                    // 3.
                    if (justReleased("Back")) {
                        currentmode = 3;
                        currentMenuPos = 0;
                        MenuPixelOffset = 300 - (currentMenuPos * 64);
                        MenuListIsValid = false;
                        NMScurrentmenu = 1;
                    }
                    // When StartAsMenu is set, Start opens the main menu. The return below then
                    // keeps the same press from also starting playback.
                    if (StartAsMenu == true) {
                        if (justPressed("Start")) {
                            currentmode = 3;
                            currentMenuPos = 0;
                            MenuPixelOffset = 300 - (currentMenuPos * 64);
                            MenuListIsValid = false;
                            NMScurrentmenu = 1;
                        }
                    }
                    if (justPressed("Start") || DJHjustPressed("Start")) {
                        if (StartAsMenu == true) {
                            return;
                        }
                        PlaySong();
                    }
                } else if (justPressed("Start") || DJHjustPressed("Start")) {
                    resetdblclick();
                    this.previousmode = 1;
                    playMode = false;
                    perfMode = false;
                    this.offset = this.preplayOffsetX;
                    this.cursX = this.preplayCursX;
                    this.refreshSeq = true;
                    for (int i = 0; i < 10; i++) {
                        if (currentlyPlaying[i] != null) {
                            if (currentlyPlaying[i].IsPlaying) {
                                currentlyPlaying[i].Stop(AudioStopOptions.Immediate);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refuses to play while a load is in progress, or when the cursor position (offset +
        /// cursX) is past SongLength; each case raises its own translated alert. ignoreFirstPlay is
        /// set before playSong is called. A turntable Start press in this same frame also turns on
        /// performance mode.
        /// </summary>
        private void PlaySong()
        {
            if (currentlyLoading == false) {
                if ((this.offset + this.cursX) > MasterSong.SongLength) {
                    EZSetAlert(Translate(17), Translate(24), AlertTypes.sadface);
                } else {
                    ignoreFirstPlay = true;
                    this.playSong();
                    if (DJHjustPressed("Start")) {
                        perfMode = true;
                    }
                }
            } else {
                EZSetAlert(Translate(25), Translate(26), AlertTypes.disk);
            }
        }

        /// <summary>
        /// Turntable detection runs only when none is selected, the menu mode is not 4, and
        /// settings are loaded. It skips the port already used as the main pad. Each other port
        /// whose capability type reads "23" is taken, so if several match, the highest port wins
        /// and an alert is raised for each. The welcome popup's flag limits it to one showing.
        /// </summary>
        private void InputDJHeroCheck()
        {
            if (djhpadselected == 0) {
                if (currentmode != 4) {
                    if (settingsloaded) {
                        if (padselected != 1) {
                            GamePadCapabilities caps = GamePad.GetCapabilities(PlayerIndex.One);
                            if (caps.GamePadType.ToString() == "23") {
                                djhpadselected = 1;
                                EZSetAlert("DJ Turntable controller connected", "To port 1", AlertTypes.exclamation);
                                WelcomeToDJHero(0);
                            }
                        }
                        if (padselected != 2) {
                            GamePadCapabilities caps = GamePad.GetCapabilities(PlayerIndex.Two);
                            if (caps.GamePadType.ToString() == "23") {
                                djhpadselected = 2;
                                EZSetAlert("DJ Turntable controller connected", "To port 2", AlertTypes.exclamation);
                                WelcomeToDJHero(0);
                            }
                        }
                        if (padselected != 3) {
                            GamePadCapabilities caps = GamePad.GetCapabilities(PlayerIndex.Three);
                            if (caps.GamePadType.ToString() == "23") {
                                djhpadselected = 3;
                                EZSetAlert("DJ Turntable controller connected", "To port 3", AlertTypes.exclamation);
                                WelcomeToDJHero(0);
                            }
                        }
                        if (padselected != 4) {
                            GamePadCapabilities caps = GamePad.GetCapabilities(PlayerIndex.Four);
                            if (caps.GamePadType.ToString() == "23") {
                                djhpadselected = 4;
                                EZSetAlert("DJ Turntable controller connected", "To port 4", AlertTypes.exclamation);
                                WelcomeToDJHero(0);
                            }
                        }
                    }
                }
            }
            // Once a turntable is selected, its port is polled each call. If the port reports
            // disconnected, the selection returns to 0 and one alert is shown; later checks then
            // no longer match.
            if (djhpadselected > 0) {
                if (djhpadselected == 1) {
                    GamePadState gpstate = GamePad.GetState(PlayerIndex.One);
                    if (gpstate.IsConnected == false) {
                        djhpadselected = 0;
                    }
                }
                if (djhpadselected == 2) {
                    GamePadState gpstate = GamePad.GetState(PlayerIndex.Two);
                    if (gpstate.IsConnected == false) {
                        djhpadselected = 0;
                    }
                }
                if (djhpadselected == 3) {
                    GamePadState gpstate = GamePad.GetState(PlayerIndex.Three);
                    if (gpstate.IsConnected == false) {
                        djhpadselected = 0;
                    }
                }
                if (djhpadselected == 4) {
                    GamePadState gpstate = GamePad.GetState(PlayerIndex.Four);
                    if (gpstate.IsConnected == false) {
                        djhpadselected = 0;
                    }
                }
                if (djhpadselected == 0) {
                    EZSetAlert("DJ Turntable Controller Disconnected", "Turntable functions disabled - please reconnected to enable", AlertTypes.exclamation);
                }
            }
        }

        /// <summary>
        /// Until a pad is chosen and everything is loaded, each port's state is loaded into
        /// currentState in turn and tested for a Back press. The last port that matches wins.
        /// currentState is left holding port four's state.
        /// </summary>
        private void InputGetPad()
        {
            if (padselected == 0) {
                if (AllLoaded) {
                    currentState = GamePad.GetState(PlayerIndex.One);
                    if (justPressed("Back")) { padselected = 1; }
                    currentState = GamePad.GetState(PlayerIndex.Two);
                    if (justPressed("Back")) { padselected = 2; }
                    currentState = GamePad.GetState(PlayerIndex.Three);
                    if (justPressed("Back")) { padselected = 3; }
                    currentState = GamePad.GetState(PlayerIndex.Four);
                    if (justPressed("Back")) { padselected = 4; }
                }
            }
        }

        /// <summary>
        /// Maps pad numbers 1-4 to their ports. Any other value, including 0, falls back to port
        /// one.
        /// </summary>
        private GamePadState InputGetState(int pad)
        {
            GamePadState padState;
            if (pad == 1) {
                padState = GamePad.GetState(PlayerIndex.One);
            } else if (pad == 2) {
                padState = GamePad.GetState(PlayerIndex.Two);
            } else if (pad == 3) {
                padState = GamePad.GetState(PlayerIndex.Three);
            } else if (pad == 4) {
                padState = GamePad.GetState(PlayerIndex.Four);
            } else {
                padState = GamePad.GetState(PlayerIndex.One);
            }
            return padState;
        }

        /// <summary>
        /// Reads the selected turntable's state with no dead zone, so small stick and knob changes
        /// reach InputEditor. It also applies vib to both motors on that port. Port one's state is
        /// read first and replaced when another port is selected.
        /// </summary>
        private void InputHandleEuphoria()
        {
            if (djhpadselected > 0) {
                djheropadstate = GamePad.GetState(PlayerIndex.One, GamePadDeadZone.None);
                if (djhpadselected == 1) {
                    GamePad.SetVibration(PlayerIndex.One, vib, vib);
                }
                if (djhpadselected == 2) {
                    djheropadstate = GamePad.GetState(PlayerIndex.Two, GamePadDeadZone.None);
                    GamePad.SetVibration(PlayerIndex.Two, vib, vib);
                }
                if (djhpadselected == 3) {
                    djheropadstate = GamePad.GetState(PlayerIndex.Three, GamePadDeadZone.None);
                    GamePad.SetVibration(PlayerIndex.Three, vib, vib);
                }
                if (djhpadselected == 4) {
                    djheropadstate = GamePad.GetState(PlayerIndex.Four, GamePadDeadZone.None);
                    GamePad.SetVibration(PlayerIndex.Four, vib, vib);
                }
            }
        }
    }
}
